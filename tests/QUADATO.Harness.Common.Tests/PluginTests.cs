/*
 * Tests plugin discovery in the test output folder, which holds this assembly and therefore the
 * SamplePlugin descriptor. It also covers refused paths outside the folder, a plugin whose
 * descriptor cannot be created, and loader exceptions that log themselves. The second test builds
 * two small plugin assemblies into a temporary folder at run time with CSharpCodeProvider.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Plugins;
using QUADATO.Harness.Common.Trace;
using Xunit;

namespace QUADATO.Harness.Common.Tests
{
    /// <summary>
    /// The lookups below find this descriptor by its PluginName and read its PluginVersion, 3.
    /// </summary>
    public class SamplePlugin : IPluginDescriptor
    {
        public string PluginName => "Sample plugin";
        public string PluginDescription => "Found by the tests";
        public int PluginVersion => 3;
    }

    public class PluginTests
    {
        /// <summary>
        /// Folder and file name of this test assembly; the loader scans this folder as its plugin
        /// directory.
        /// </summary>
        private static readonly string Folder = Path.GetDirectoryName(typeof(PluginTests).Assembly.Location);
        private static readonly string TestAssembly = Path.GetFileName(typeof(PluginTests).Assembly.Location);

        [Fact]
        public void DynamicLoader_FindsPluginsInTheFolderAndRefusesPathsOutsideIt()
        {
            var found = DynamicLoader.GetPluginsFromDirectory<IPluginDescriptor>(Folder).ToList();
            // Each result pairs the plugin instance (First) with the path of its file (Second).
            var sample = Assert.Single(found, p => p.First.PluginName == "Sample plugin");
            Assert.Equal(TestAssembly, Path.GetFileName(sample.Second));

            Assert.Equal(3, DynamicLoader.GetPlugin<IPluginDescriptor>(new PluginInfo(TestAssembly, "Sample plugin"), Folder).PluginVersion);
            Assert.Null(DynamicLoader.GetPlugin<IPluginDescriptor>(new PluginInfo(TestAssembly, "Other plugin"), Folder));
            // An assembly path that climbs out of the plugin folder with ".." is refused and
            // yields null.
            Assert.Null(DynamicLoader.GetPlugin<IPluginDescriptor>(new PluginInfo(Path.Combine("..", TestAssembly), "Sample plugin"), Folder));

            // Only Cable is listed; Part, the type asked for, is not returned itself.
            Assert.Equal(new[] { nameof(Cable) }, DynamicLoader.GetTypesFromDirectory<Part>(Folder, TestAssembly).Select(t => t.First.Name));
            // The translator maps the file name plgPartBrowser.dll to the assembly name shown.
            Assert.Equal("QUADATO.Harness.PartBrowser.dll", PluginTranslator.Instance.GetCorrectPluginInfo(new PluginInfo("plgPartBrowser.dll", "X")).Assembly);
        }

        [Fact]
        public void DynamicLoader_APluginThatCannotBeCreated_LeavesTheOtherFilesPlugins()
        {
            var dir = Path.Combine(Path.GetTempPath(), "plugins-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // plgBad's descriptor has only a constructor that takes a parameter, so it cannot be
            // created without arguments; plgGood gets the implicit parameterless constructor.
            foreach (var (file, constructor) in new[] { ("plgBad.dll", "public Descriptor(int version) { }"), ("plgGood.dll", "") })
            {
                var options = new CompilerParameters(new[] { typeof(IPluginDescriptor).Assembly.Location }, Path.Combine(dir, file));
                // Each descriptor returns its own file name as PluginName, which shows which
                // file's plugin was loaded.
                var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(options, "public class Descriptor : QUADATO.Harness.Common.Plugins.IPluginDescriptor { " +
                    constructor + " public string PluginName { get { return \"" + file + "\"; } } public string PluginDescription { get { return \"\"; } } public int PluginVersion { get { return 1; } } }");
                // Without a clean build the folder would lack one of the two plugin files the test
                // relies on.
                Assert.Empty(compiled.Errors);
            }
            // Only plgGood comes back: the failure on plgBad does not stop the scan of the other
            // file.
            Assert.Equal("plgGood.dll", Assert.Single(DynamicLoader.GetPluginsFromDirectory<IPluginDescriptor>(dir)).First.PluginName);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void PluginLoaderExceptions_LogTheirOwnDetails()
        {
            var log = new CachingTraceListener();
            System.Diagnostics.Trace.Listeners.Add(log);
            try
            {
                // The exceptions are created but never thrown; their constructors write the
                // details to Trace, where the caching listener collects them.
                new PluginInterfaceNotFoundInDllException(new List<string> { "BadPlugin" }, "bad.dll");
                new NotSupportedVersionException("old.dll", new Version(1, 2));
                var text = log.CurrentContent;
                Assert.Contains("BadPlugin", text);
                Assert.Contains("DLL file version: 1.2", text);
            }
            finally
            {
                System.Diagnostics.Trace.Listeners.Remove(log);
            }
        }
    }
}
