using IO = System.IO;

namespace QUADATO.Harness.Common.Reflection
{
    /// <summary>
    /// Constants are evaluated at compile time, so their declaration order does not matter. For
    /// example, HarnessPathFilter becomes "QUADATO.Harness.*.dll".
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// File filter for plugin assemblies.
        /// </summary>
        public const string PluginPathFilter = "plg*.dll";
        public const string HarnessPathFilter = Constants.HarnessAssemblyPrefix + "*.dll";
        public const string HarnessAssemblyPrefix = "QUADATO.Harness.";
        public const string HarnessProjectCore = Constants.HarnessAssemblyPrefix + "ProjectCore.dll";
        /// <summary>
        /// Unlike HarnessProjectCore, this value has no ".dll" extension.
        /// </summary>
        public const string HarnessImportExport = Constants.HarnessAssemblyPrefix + "ImportExport";
        public const string ExtensionModuleDescription = "QUADATO Harness proD extension module";
    }
}
