/*
 * Tests the attribute-driven persistence layer, in which an XML formatter and a binary formatter
 * round-trip a graph of attributed classes. Handlers for removed fields read data written in older
 * layouts. The types at the top are fixtures: SerializedClassAttribute gives each class its tag,
 * Serialized gives each member its tag, and an "@" prefix makes an XML attribute, as the title and
 * n checks show. The static constructor registers this assembly so both formatters can map tags
 * back to types. Tests that set the static special-ID serializer clear it again in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml.Linq;
using QUADATO.Harness.Common.DataStructures;
using QUADATO.Harness.Common.Exceptions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Persistence.Reflection;
using QUADATO.Harness.Common.Persistence.Serialization;
using QUADATO.Harness.Common.Persistence.Serialization.Formaters;
using QUADATO.Harness.Common.Persistence.Serialization.SpecialID;
using Xunit;

namespace QUADATO.Harness.Common.Tests
{
    public enum Finish { Matte, Glossy }

    [SerializedClassAttribute("part")]
    public class Part
    {
        [Serialized("name")] public string Name;
    }

    [SerializedClassAttribute("cable")]
    public class Cable : Part
    {
        /// <summary>
        /// The "@" prefix writes Cores as an attribute of the cable element, unlike Name, which it
        /// inherits as a child element.
        /// </summary>
        [Serialized("@cores")] public int Cores;
    }

    /// <summary>
    /// Serializes itself as raw bytes through BinSer and BinDeser; the round trips check that all
    /// four bytes, 250 included, come back.
    /// </summary>
    [SerializedClassAttribute("blob")]
    public class Blob : IOwnSerialize
    {
        public byte[] Data;
        public byte[] BinSer() => Data;
        public void BinDeser(byte[] data) => Data = data;
    }

    [SerializedClassAttribute("assembly")]
    public class PartAssembly
    {
        [Serialized("@title")] public string Title;
        [Serialized("count")] public int Count;
        [Serialized("finish")] public Finish Finish;
        [Serialized("main")] public Part Main;
        [Serialized("labels")] public List<string> Labels;
        [Serialized("stock")] public Dictionary<string, string> Stock;
        [Serialized("range")] public Tuple<int, string> Range;
        [Serialized("id")] public Guid Id;
        [Serialized("blob")] public Blob Blob;
        /// <summary>
        /// Seven items plus a nested Tuple&lt;int&gt; as the rest, the layout .NET uses for tuples
        /// with more than seven items.
        /// </summary>
        [Serialized("eight")] public Tuple<int, int, int, int, int, int, int, Tuple<int>> Eight;
        /// <summary>
        /// Marked SpecialID, so on XML save the value goes through the current special-ID
        /// serializer and on load through its restore method.
        /// </summary>
        [Serialized("owner"), SpecialID] public string Owner;
    }

    [SerializedClassAttribute("fitting")]
    public class Fitting : IWithRemovedFields
    {
        [Serialized("name")] public string Name;
        [Serialized("size")] public double Size;
        /// <summary>
        /// Not serialized; it is filled only by the removed-field handler when older data has a
        /// note tag.
        /// </summary>
        public string Note;

        public IVersionDeserializer RemovedFieldHandler { get; } = new RemovedFieldHandler();

        public Fitting()
        {
            // A note tag holding a string is routed to this setter. Size is still a double member,
            // but older data wrote it as a string; the converter divides that by 10, so "125"
            // becomes 12.5.
            this.AddRemovedField("note", typeof(string), value => Note = (string)value);
            this.AddRemovedField("size", typeof(string), null, value => Size = double.Parse((string)value) / 10);
        }
    }

    [SerializedClassAttribute("ghostfitting")]
    public class GhostFitting : IWithRemovedFieldsGhost
    {
        [Serialized("name")] public string Name;
        public string Note;

        public IVersionDeserializer RemovedFieldHandler { get; } = new RemovedFieldHandler();

        public GhostFitting()
        {
            // The ghost variant reads current members by their own tags and only the removed ones
            // through this handler, as the binary test below shows.
            this.AddRemovedField("note", typeof(string), value => Note = (string)value);
        }
    }

    [SerializedClassAttribute("gauge")]
    public class Gauge : ISelfDeserialized
    {
        [Serialized("mm")] public double Mm;
        /// <summary>
        /// The key "mm" matches the Serialized tag on Mm.
        /// </summary>
        public System.Collections.IDictionary GetSerializedMembers() => new System.Collections.Hashtable { { "mm", Mm } };
    }

    [SerializedClassAttribute("reading")]
    public class Reading
    {
        /// <summary>
        /// Nullable so an unset value can be left out: the XML test checks that no n attribute is
        /// written while N is null.
        /// </summary>
        [Serialized("@n")] public int? N;
        [Serialized("a")] public int? A;
        [Serialized("b")] public string B;
        [Serialized("c")] public string C;
        [Serialized("taken")] public DateTime Taken;
    }

    public class SerializationTests
    {
        static SerializationTests()
        {
            // Runs once before any test in this class, so the formatters know the fixture classes
            // and their tags.
            ClassSerializationInfoCollection.Instance.RegisterAssembly(typeof(SerializationTests).Assembly);
        }

        /// <summary>
        /// Fills every member the XML test compares except Eight and Owner. It puts a null inside
        /// the list and one as a dictionary value to show how each formatter treats nulls.
        /// </summary>
        private static PartAssembly NewGraph() => new PartAssembly
        {
            Title = "Harness A",
            Count = 42,
            Finish = Finish.Glossy,
            Main = new Cable { Name = "C1", Cores = 7 },
            Labels = new List<string> { "front", null, "back" },
            Stock = new Dictionary<string, string> { { "bolt", "12" }, { "nut", null } },
            Range = Tuple.Create(3, "mm"),
            Id = Guid.NewGuid(),
            Blob = new Blob { Data = new byte[] { 1, 2, 3, 250 } },
        };

        /// <summary>
        /// Serializes, copies the bytes to text for assertions on the markup, then deserializes
        /// from the same stream.
        /// </summary>
        private static T RoundTrip<T>(System.Runtime.Serialization.IFormatter formatter, object graph, out string text)
        {
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, graph);
                // Reads a separate copy so the original stream's contents stay as they are.
                text = new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
                // Serialize leaves the position at the end, so the stream is rewound before
                // reading.
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }

        [Fact]
        public void XmlFormatterEx_ReadsBackTheAttributedGraph()
        {
            var graph = NewGraph();
            var back = RoundTrip<PartAssembly>(new XmlFormatterEx(), graph, out var xml);

            Assert.Contains("title=\"Harness A\"", xml);
            Assert.Equal(graph.Title, back.Title);
            Assert.Equal(42, back.Count);
            Assert.Equal(Finish.Glossy, back.Finish);
            var main = Assert.IsType<Cable>(back.Main);
            Assert.Equal("C1", main.Name);
            Assert.Equal(7, main.Cores);
            // XML keeps the null list item and the null dictionary value; the binary test shows
            // that the other formatter drops them.
            Assert.Equal(new[] { "front", null, "back" }, back.Labels);
            Assert.Equal(graph.Stock, back.Stock);
            Assert.Equal(graph.Range, back.Range);
            Assert.Equal(graph.Id, back.Id);
            Assert.Equal(graph.Blob.Data, back.Blob.Data);
        }

        [Fact]
        public void BinFormatter_ReadsBackTheGraphWithoutItsNullItems()
        {
            var graph = NewGraph();
            graph.Range = null; // the binary format has no branch for tuples
            var back = RoundTrip<PartAssembly>(new BinFormatter(), graph, out _);

            Assert.Equal(graph.Title, back.Title);
            Assert.Equal(42, back.Count);
            Assert.Equal(Finish.Glossy, back.Finish);
            var main = Assert.IsType<Cable>(back.Main);
            Assert.Equal(7, main.Cores);
            // Null items are dropped: the list shrinks to two entries and the "nut" entry is gone.
            Assert.Equal(new[] { "front", "back" }, back.Labels);
            Assert.Equal(new Dictionary<string, string> { { "bolt", "12" } }, back.Stock);
            Assert.Equal(graph.Id, back.Id);
            Assert.Equal(graph.Blob.Data, back.Blob.Data);
            // A self-deserialized class goes as its member table.
            Assert.Equal(2.5, RoundTrip<Gauge>(new BinFormatter(), new Gauge { Mm = 2.5 }, out _).Mm);
        }

        [Fact]
        public void EightItemTuple_ComesBackEqual()
        {
            var graph = new PartAssembly { Eight = new Tuple<int, int, int, int, int, int, int, Tuple<int>>(1, 2, 3, 4, 5, 6, 7, Tuple.Create(8)) };
            var back = RoundTrip<PartAssembly>(new XmlFormatterEx(), graph, out _);
            Assert.Equal(graph.Eight, back.Eight);
        }

        [Fact]
        public void ValuesComeBackExactly()
        {
            var argb = Color.FromArgb(255, 16, 32, 48);
            // Compared as ARGB because a Color built from components never equals a named Color,
            // even with the same channels.
            Assert.Equal(argb.ToArgb(), RoundTrip<Color>(new XmlFormatterEx(), argb, out _).ToArgb());
            // A named color comes back equal, name included.
            Assert.Equal(Color.Red, RoundTrip<Color>(new XmlFormatterEx(), Color.Red, out _));

            // The 250 milliseconds check that the value keeps its fraction of a second.
            var taken = new DateTime(2020, 5, 1, 12, 0, 7, 250);
            var empty = RoundTrip<Reading>(new XmlFormatterEx(), new Reading { Taken = taken }, out var xml);
            Assert.Equal(taken, empty.Taken);
            Assert.Null(empty.N);
            // A null N is left out rather than written as an empty attribute.
            Assert.DoesNotContain(" n=", xml);
            var read = RoundTrip<Reading>(new XmlFormatterEx(), new Reading { N = 3, A = 4 }, out xml);
            Assert.Contains("<reading n=\"3\"", xml);
            Assert.Equal(3, read.N);
            Assert.Equal(4, read.A);

            // B is null between two set members, and C must still come back with its own value.
            var back = RoundTrip<Reading>(new BinFormatter(), new Reading { A = 5, C = "after", Taken = taken }, out _);
            Assert.Equal(5, back.A);
            Assert.Null(back.B);
            Assert.Equal("after", back.C);
        }

        [Fact]
        public void RegisterType_CanBeCalledAgain()
        {
            // Registering a type that is already known again returns info with the same tag
            // instead of failing.
            var first = ClassSerializationInfoCollection.Instance.RegisterType(typeof(Pair<string, Finish>));
            Assert.Equal(first.TagName, ClassSerializationInfoCollection.Instance.RegisterType(typeof(Pair<string, Finish>)).TagName);
        }

        private static Fitting ReadFitting(string xml)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                return (Fitting)new XmlFormatterEx().Deserialize(stream);
            }
        }

        [Fact]
        public void OlderData_GoesToTheRemovedFieldHandlers()
        {
            // The older layout has a note tag, which is no longer a member, and a size written as
            // a string and marked by derivedType. Both go to the handlers set up in the Fitting
            // constructor, so 125 / 10 gives 12.5.
            var fitting = ReadFitting("<fitting>\n <name>F1</name>\n <note>old</note>\n <size derivedType=\"System.String\">125</size>\n</fitting>");
            Assert.Equal("F1", fitting.Name);
            Assert.Equal("old", fitting.Note);
            Assert.Equal(12.5, fitting.Size);

            // The same in binary: the text value is written by its own type, named in the tag.
            using (var stream = new MemoryStream())
            {
                var writer = new BinaryWriter(stream);
                // The binary stream is written by hand: class tag, member count, then a tag and a
                // value for each member.
                writer.Write("fitting");
                writer.Write(1);
                // The tag is the string type's tag name, a colon and the member name, so the value
                // is read as a string and sent to the size converter.
                writer.Write(ClassSerializationInfoCollection.Instance.GetClassInfo(typeof(string)).TagName + ":size");
                writer.Write("125");
                stream.Position = 0;
                Assert.Equal(12.5, ((Fitting)new BinFormatter().Deserialize(stream)).Size);
            }

            // A ghost's tags are its removed fields or, when not removed, its current members.
            using (var stream = new MemoryStream())
            {
                var writer = new BinaryWriter(stream);
                writer.Write("ghostfitting");
                // Two members follow: name is read as a current member, and note is served by the
                // removed-field handler.
                writer.Write(2);
                writer.Write("name");
                writer.Write("G1");
                writer.Write("note");
                writer.Write("old");
                stream.Position = 0;
                var ghost = (GhostFitting)new BinFormatter().Deserialize(stream);
                Assert.Equal("G1", ghost.Name);
                Assert.Equal("old", ghost.Note);
            }
        }

        [Fact]
        public void UnknownTag_WithoutRemovedFieldEntry_IsReportedAsInvalidResource()
        {
            // The handler has no entry for "gone", so it returns no type, and the XML reader
            // throws InvalidResourceException for that tag.
            Assert.Null(new RemovedFieldHandler().GetTypeForMissingField("gone"));
            Assert.Throws<InvalidResourceException>(() => ReadFitting("<fitting>\n <gone>1</gone>\n</fitting>"));
        }

        /// <summary>
        /// On save it prefixes each ID with "P:" and records the container; on load it strips those
        /// two characters again.
        /// </summary>
        private class PrefixIDSerializer : ISpecialIDSerializer
        {
            public readonly List<object> Containers = new List<object>();

            public string CreatePersistableID(string originValue, string propertyName, object container)
            {
                Containers.Add(container);
                return "P:" + originValue;
            }

            public string RestoreRuntimeID(string value, string propertyName, object container) => value.Substring(2);
        }

        [Fact]
        public void SpecialIDMember_GoesThroughTheCurrentSerializer()
        {
            var serializer = new PrefixIDSerializer();
            SpecialIDSerializerManager.CurrentSerializer = serializer;
            try
            {
                var graph = new PartAssembly { Main = new Part { Name = "P1" }, Owner = "r7" };
                var back = RoundTrip<PartAssembly>(new XmlFormatterEx(), graph, out var xml);
                // The file holds the translated ID while the object keeps the runtime value.
                Assert.Equal("P:r7", XElement.Parse(xml).Element("owner").Value);
                Assert.Equal("r7", back.Owner);
                // Called exactly once, with the graph that owns the member as its container.
                Assert.Same(graph, Assert.Single(serializer.Containers));

                // The binary format translates nothing on save, so nothing is restored on load.
                Assert.Equal("r7", RoundTrip<PartAssembly>(new BinFormatter(), graph, out _).Owner);
            }
            finally
            {
                SpecialIDSerializerManager.CurrentSerializer = null;
            }
            // With no current serializer, both formats store and restore the value unchanged.
            Assert.Equal("r7", RoundTrip<PartAssembly>(new XmlFormatterEx(), new PartAssembly { Owner = "r7" }, out _).Owner);
            Assert.Equal("r7", RoundTrip<PartAssembly>(new BinFormatter(), new PartAssembly { Owner = "r7" }, out _).Owner);
        }

        [Fact]
        public void ByteSerializer_RoundTripsThroughBase64()
        {
            var text = ByteSerializer.SerializeToBase64(new Pair<int, string>(5, "five"));
            Assert.Equal(new Pair<int, string>(5, "five"), ByteSerializer.DeserializeFromBase64<Pair<int, string>>(text));
            // The same text read back as another type yields null instead of throwing.
            Assert.Null(ByteSerializer.DeserializeFromBase64<string>(text));
        }
    }
}
