/*
 * Name, description and integer version a plugin reports about itself.
 */
namespace QUADATO.Harness.Common.Plugins
{
    public interface IPluginDescriptor
    {
        string PluginName { get; }
        string PluginDescription { get; }
        int PluginVersion { get; }
    }
}
