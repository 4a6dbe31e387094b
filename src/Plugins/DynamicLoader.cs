/*
 * Finds plugin classes in assembly files on disk and returns them as instances or as types. The
 * directory methods list the files that match a filter, searching the top level only, then load
 * each file and pair every result with the path it came from. Each file is loaded with
 * Assembly.LoadFile and registered with ClassSerializationInfoCollection before its exported types
 * are scanned. A registration failure is only logged, while a load or scan failure is logged and
 * gives nothing for that file. GetPlugin translates a PluginInfo, builds its path under a base
 * folder, rejects paths outside that folder and returns the plugin whose name matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using QUADATO.Harness.Common.DataStructures;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Utils;
using QUADATO.Harness.Common.Persistence.Reflection;

namespace QUADATO.Harness.Common.Plugins
{
    /// <summary>
    /// Loading plugins.
    /// </summary>
    public static class DynamicLoader
    {
        /// <summary>
        /// Renvoie les plugins de type T trouvés dans le répertoire
        /// </summary>
        public static IEnumerable<Pair<T, string>> GetPluginsFromDirectory<T>(string directory)
            where T : class
        {
            // Runs the plugin filter pass first and the harness filter pass second, so results
            // from the first pass come first in the sequence.
            return GetPluginsFromDirectory<T>(directory, Reflection.Constants.PluginPathFilter)
                .Concat(GetPluginsFromDirectory<T>(directory, Reflection.Constants.HarnessPathFilter));
        }

        public static IEnumerable<Pair<T, string>> GetPluginsFromDirectory<T>(string directory, string fileFilter)
        where T : class
        {
            // A missing directory gives an empty file array, so the result is empty rather than an
            // exception.
            return IOTools.GetDirFiles(directory, fileFilter, false)
                .SelectMany<string, Pair<T, string>>(file => DynamicLoader.GetPlugins<T>(file)
                .Select(plugin => new Pair<T, string>(plugin, file)));
        }

        public static IEnumerable<Pair<System.Type, string>> GetTypesFromLibraryDirectory<T>(string fileFilter) where T : class
        {
            // Searches the folder that holds the assembly containing DynamicLoader.
            return GetTypesFromDirectory<T>(IOTools.GetDir(typeof(DynamicLoader).Assembly.Location), fileFilter);
        }

        public static IEnumerable<Pair<System.Type, string>> GetTypesFromDirectory<T>(string directory, string fileFilter)
            where T : class
        {
            return IOTools.GetDirFiles(directory, fileFilter, false)
                .SelectMany<string, Pair<System.Type, string>>(file => DynamicLoader.GetTypes<T>(file)
                .Select(type => new Pair<System.Type, string>(type, file)));
        }
        /// <summary>
        /// Keeps exported types that derive from T through base classes. IsSubclassOf excludes T
        /// itself and does not follow interfaces, so an interface T matches no type.
        /// </summary>
        public static IEnumerable<System.Type> GetTypes<T>(string assemblyPath) where T : class
        {
            try
            {
                var asm = Assembly.LoadFile(assemblyPath);
                try
                {
                    // A registration error is written at super-verbose level only and does not
                    // stop the scan.
                    ClassSerializationInfoCollection.Instance.RegisterAssembly(asm);
                }
                catch (Exception ex)
                {
                    Log.WriteSuperVerbose(ex.ToString());
                }
                // GetExportedTypes runs before returning, so load and export errors reach the
                // outer catch. Only the Where filter is deferred.
                return asm.GetExportedTypes().Where(type => type.IsSubclassOf(typeof(T)));
            }
            catch(Exception ex)
            {
                Log.WriteException(ex, true);
            }
            // Any failure to load or list the file gives an empty sequence instead of an
            // exception.
            return Enumerable.Empty<System.Type>();
        }

        public static IEnumerable<T> GetPlugins<T>(string assemblyPath) where T : class
        {
            try
            {
                var asm = Assembly.LoadFile(assemblyPath);
                try
                {
                   ClassSerializationInfoCollection.Instance.RegisterAssembly(asm);
                }
                catch (Exception ex)
                {
                    Log.WriteSuperVerbose(ex.ToString());
                }
                // Selects concrete types implementing IPluginDescriptor and creates each with its
                // parameterless constructor. Instances that are not T are dropped. The query runs
                // here, so a construction error is caught below and the file gives no plugins.
                return asm.GetExportedTypes()
                  .Where(t => !t.IsInterface)
                  .Where(t => !t.IsAbstract)
                  .Where(t => t.GetInterfaces().Any(i => i == typeof(IPluginDescriptor)))
                  .Select<System.Type, object>(Activator.CreateInstance)
                  .OfType<T>()
                  .ToList();
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, true);
            }
            return Enumerable.Empty<T>();
        }

        public static T GetPlugin<T>(PluginInfo pluginInfo) where T : class
        {
            // Build with a single item returns it unchanged, because no separator is appended
            // after the last item.
            var dir = IOTools.Build(IOTools.GetDir(typeof(DynamicLoader).Assembly.Location));
            return GetPlugin<T>(pluginInfo, dir);
        }

        public static T GetPlugin<T>(PluginInfo pluginInfo, string location) where T : class

        {
            // Translates the assembly and plugin names first, so a PluginInfo that uses a replaced
            // assembly name still resolves.
            pluginInfo = Singleton<PluginTranslator>.Instance.GetCorrectPluginInfo(pluginInfo);
            // For example, location "C:\p" and Assembly "x.dll" give "C:\p\x.dll".
            var assemblyPath = IOTools.Build(location, pluginInfo.Assembly);
            // Returns null when the built path resolves outside location, for example when the
            // assembly name climbs up with "..".
            if (!IsInsideDirectory(assemblyPath, location))
                return null;
            // Only instances that also implement IPluginDescriptor are compared, and the ==
            // comparison on the name is case-sensitive.
            var plugins = GetPlugins<T>(assemblyPath)
                            .OfType<IPluginDescriptor>()
                            .Where(i => i.PluginName == pluginInfo.Name);

            // Returns null when no plugin in the file has the requested name.
            return plugins.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Build(directory, "") adds a trailing separator, so "C:\p" becomes "C:\p\" and the check
        /// is a case-insensitive prefix match. If GetFullPath throws, the exception is logged and
        /// the path counts as outside.
        /// </summary>
        private static bool IsInsideDirectory(string path, string directory)
        {
            try
            {
                var baseDir = Path.GetFullPath(IOTools.Build(directory, string.Empty));
                return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, true);
                return false;
            }
        }
    }
}
