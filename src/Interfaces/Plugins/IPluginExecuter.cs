/*
 * Runs one plugin described by an IHpDPluginInfo; how it runs is left to implementations.
 */
using System.CodeDom.Compiler;
using QUADATO.Harness.API.Plugins.Core;
using QUADATO.Harness.Common.LrsSystem;
using System.Security.Cryptography;

namespace QUADATO.Harness.Common.Interfaces.Plugins
{
    public interface IPluginExecuter
    {
        void ExecutePlugin(IHpDPluginInfo plugin);
    }
}
