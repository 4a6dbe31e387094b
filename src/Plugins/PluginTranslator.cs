/*
 * Maps assembly file names and plugin names that are no longer current to their current values.
 * The two lookup tables are built once per instance in the constructor. The plugin name table is
 * empty, so names pass through unchanged. GetCorrectPluginInfo leaves its argument untouched and
 * returns a new PluginInfo.
 */
using System.Collections.Generic;

namespace QUADATO.Harness.Common.Plugins
{
    /// <summary>
    /// Because plugins assemblies and names changes
    /// We need to deal with this problem so that old projects and catalogs can be loaded
    /// </summary>
    public class PluginTranslator : Singleton<PluginTranslator>
    {
        private readonly Dictionary<string, string> _assemblyName;
        private readonly Dictionary<string, string> _pluginName;

        public PluginTranslator()
        {
            _assemblyName = GetAsmNamesTranslations();
            _pluginName = GetPluginNamesTranslations();
        }

        private static Dictionary<string, string> GetPluginNamesTranslations()
        {
            return new Dictionary<string, string>();
        }

        private static Dictionary<string, string> GetAsmNamesTranslations()
        {
            return new Dictionary<string, string>()
            {
                { "plgStdProviders.dll","QUADATO.Harness.StdProviders.dll" },
                { "plgPartBrowser.dll","QUADATO.Harness.PartBrowser.dll" },
                { "plgGraphics.Hoops.dll","QUADATO.Harness.Graphics.Hoops.dll" },
                { "plgGraphics.DXF.dll","QUADATO.Harness.Graphics.DXF.dll" },  
            };
        }

        public PluginInfo GetCorrectPluginInfo(PluginInfo plg)
        {
            string asm = null;
            string name = null;

            // A key found in the table is replaced by its value, and any other name is kept. For
            // example, "plgGraphics.DXF.dll" becomes "QUADATO.Harness.Graphics.DXF.dll". A null
            // name skips the lookup and stays null.
            if (plg.Assembly != null && !_assemblyName.TryGetValue(plg.Assembly, out asm))
                asm = plg.Assembly;


            // The lookup is case-sensitive because the dictionaries use the default string
            // comparer.
            if (plg.Name != null && !_pluginName.TryGetValue(plg.Name, out name))
                name = plg.Name;

            return new PluginInfo(asm, name);

        }
    }

}
