using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using QUADATO.Harness.Common.LrsSystem;
using QUADATO.Harness.Common.LrsSystem.LangResImpl;
using Xunit;

// The library keeps process-wide state (LRS, the IoC container, message-box provider, flags).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QUADATO.Harness.Common.Tests
{
    /// <summary>
    /// Sets the thread culture for the scope of a test.
    /// </summary>
    internal sealed class CultureScope : IDisposable
    {
        private readonly CultureInfo _old = Thread.CurrentThread.CurrentCulture;

        public CultureScope(string name)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _old;
        }
    }

    internal static class Translations
    {
        /// <summary>
        /// A resource file of items given as (ID, English, German).
        /// </summary>
        public static string Xml(params (string id, string english, string german)[] items)
        {
            return new XElement("LRS", items.Select(i => new XElement("item",
                new XElement("ID", i.id), new XElement("en-US", i.english), new XElement("de-DE", i.german)))).ToString();
        }

        /// <summary>
        /// Adds one namespace to LRS through a ResourceProvider.
        /// </summary>
        public static void Add(string ns, params (string id, string english, string german)[] items)
        {
            LRS.Instance.AddProvider(new ResourceProvider(new[] { ns }, new[] { Xml(items) }));
        }

        /// <summary>
        /// Adds string resources, which the indexers look up under "ns-STRINGS".
        /// </summary>
        public static void AddStrings(string ns, params (string id, string english, string german)[] items)
        {
            Add(LRS.GetStringNS(ns), items);
        }
    }
}
