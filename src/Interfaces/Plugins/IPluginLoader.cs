using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using QUADATO.Harness.API.Plugins.Core;
using QUADATO.Harness.Common.Reflection;
using Microsoft.Win32.SafeHandles;

namespace QUADATO.Harness.Common.Interfaces.Plugins
{
    /// <summary>
    /// Initialization modes.
    /// </summary>
    public enum InitMethod
    {
        /// <summary>
        /// Initialize all plugins.
        /// </summary>
        InitAll,
        /// <summary>
        /// Don't initialize plugins after load.
        /// </summary>
        InitNone,
        /// <summary>
        /// Don't initialize plugins marked as disabled.
        /// </summary>
        InitSkipDisabled
    }

    /// <summary>
    /// Loads plug-in assemblies from a folder and tracks them by path. Entries in disabledPlugins
    /// matter only when initMethod is InitSkipDisabled. The list may be null.
    /// </summary>
    public interface IPluginLoader
    {
        bool LoadPath(string path, InitMethod initMethod = InitMethod.InitAll,
            List<string> disabledPlugins = null);

        /// <summary>
        /// Ends every plug-in that this loader has loaded.
        /// </summary>
        void TerminatePlugins();

        List<IHpDPluginInfo> GetLoadedPlugins(string path);

        /// <summary>
        /// Returns the loaded plug-ins for all paths, keyed by the path they were loaded from.
        /// </summary>
        Dictionary<string, List<IHpDPluginInfo>> GetLoadedPlugins();

        /// <summary>
        /// Returns only the plug-ins that were initialized for the given module, keyed by path.
        /// </summary>
        Dictionary<string, List<IHpDPluginInfo>> GetInitializedPlugins(HpDModule module);
    }
}
