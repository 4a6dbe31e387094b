// Stand-in for QUADATO.Harness.API.Plugins.Core, the host's plug-in API. Only the two types that
// the library's plug-in interfaces name are given, with no members.
namespace QUADATO.Harness.API.Plugins.Core
{
    public interface IHpDPluginInfo
    {
    }

    public class HpDModule
    {
    }
}
