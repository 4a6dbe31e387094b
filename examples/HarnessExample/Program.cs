using System;
using System.Globalization;
using System.IO;
using System.Linq;
using QUADATO.Harness.Common.LrsSystem;
using QUADATO.Harness.Common.LrsSystem.LangResImpl;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Persistence.Reflection;
using QUADATO.Harness.Common.Persistence.Serialization.Formaters;
using SC = QUADATO.Harness.Common.StringComparer.StringComparer;

namespace HarnessExample
{
    [SerializedClassAttribute("connector")]
    public class Connector
    {
        [Serialized("@name")] public string Name;
        [Serialized("pins")] public int Pins;
    }

    /// <summary>
    /// Uses a few jobs of the library the way a calling program does.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // Natural ordering of part names with embedded numbers.
            var parts = new[] { "X10", "X2", "X1.5", "X1.25" };
            Console.WriteLine("Sorted: " + string.Join(", ", parts.OrderBy(p => p, SC.TextDoubleComparer(CultureInfo.InvariantCulture, true, true, true))));

            // A translated text in two languages, from an in-memory resource provider.
            var texts = "<LRS><item><ID>open</ID><en-US>Open</en-US><de-DE>Öffnen</de-DE></item></LRS>";
            LRS.Instance.AddProvider(new ResourceProvider(new[] { LRS.GetStringNS("Example") }, new[] { texts }));
            foreach (var language in new[] { Language.English, Language.German })
            {
                Console.WriteLine(language + ": " + LRS.Instance["Example", "open", "?", language]);
            }

            // An attributed object saved as XML and read back.
            ClassSerializationInfoCollection.Instance.RegisterAssembly(typeof(Program).Assembly);
            using (var stream = new MemoryStream())
            {
                new XmlFormatterEx().Serialize(stream, new Connector { Name = "X1", Pins = 12 });
                Console.WriteLine(new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd());
                stream.Position = 0;
                var back = (Connector)new XmlFormatterEx().Deserialize(stream);
                Console.WriteLine("Read back: " + back.Name + " with " + back.Pins + " pins");
            }
        }
    }
}
