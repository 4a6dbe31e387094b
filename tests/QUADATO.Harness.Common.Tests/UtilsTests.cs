/*
 * Tests for the common harness utility library, driven through its public members. The tests cover
 * attribute-driven class metadata with localised names, property-change binding, equality and
 * ordering helpers, path and file helpers, installation discovery from a listing file, small
 * helpers and locks. Three sample types at the top carry the attributes and change notification
 * the tests inspect. Several tests change process-wide state: translation tables, the current
 * language, an environment variable, a fixed clock and a named instance lock. Those that can be
 * undone are restored in finally or using blocks, and temporary files and directories get unique
 * names and are deleted afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using QUADATO.Harness.Common.Binding;
using QUADATO.Harness.Common.Comparers;
using QUADATO.Harness.Common.LrsSystem;
using QUADATO.Harness.Common.Threading;
using QUADATO.Harness.Common.Utils;
using QUADATO.Harness.Common.Uvp;
using Xunit;

namespace QUADATO.Harness.Common.Tests
{
    /// <summary>
    /// Sample class registered as UVP metadata. The first test expects only the two UvpProperty
    /// members, len and lot, as its properties, and that includes the internal Lot. Colour carries
    /// only a Reportable attribute, which the binding test reads for a column caption and icon.
    /// </summary>
    [UvpClass("wire", "Wire", "A wire", "UvpTexts")]
    public class UvpWire
    {
        [UvpProperty("len", "Length", "Length of the wire", "UvpTexts")]
        public double Length { get; set; }

        [UvpProperty("lot", "Lot", "Lot of the wire", "UvpTexts")]
        internal string Lot { get; set; }

        /// <summary>
        /// The binding test expects the icon named here to load with a width of 16. That test also
        /// overwrites the namespace given here on the attribute instance it reads.
        /// </summary>
        [Reportable("Colour", "UvpTexts", ColumnImageName = "RapidConnection")]
        public string Colour { get; set; }
    }

    /// <summary>
    /// Marked only with the UVC attribute. The first test expects UVP instance creation to return
    /// null for it, while UVC registration finds it under "cable".
    /// </summary>
    [UvcClass("cable")]
    public class UvcCable
    {
        [UvcProperty("cores")]
        public int Cores { get; set; }
    }

    /// <summary>
    /// The setter assigns without comparing, so setting an unchanged value still raises a
    /// notification.
    /// </summary>
    public class Tracked : NotifyPropertyOnce
    {
        private string _name;

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                // No property name is passed here, yet the tests expect "Name" to be reported as
                // the changed property.
                OnPropertyChangedAuto();
            }
        }
    }

    public class UtilsTests
    {
        [Fact]
        public void UvpMetadata_HasLocalizedNames()
        {
            // Each tuple is a key followed by English and German text; the test reads both by
            // switching the language.
            Translations.AddStrings("UvpTexts", ("Wire", "Wire", "Draht"), ("Length", "Wire length", "Drahtlänge"));
            // AddUvpClass must succeed here, and lookups by name and by type must then return the
            // same instance.
            Assert.True(UvpClassInfo.AddUvpClass(typeof(UvpWire), new UvpClassAttribute("wire", "Wire", "A wire", "UvpTexts")));
            var wire = UvpClassInfo.GetClassByName("wire");
            Assert.Same(wire, UvpClassInfo.GetClassByType(typeof(UvpWire)));
            // Names are sorted before comparing because property order is not part of the
            // contract.
            Assert.Equal(new[] { "len", "lot" }, wire.Properties.Select(p => p.Name).OrderBy(n => n));
            Assert.Equal(typeof(string), wire.Properties.Single(p => p.Name == "lot").ReturnType);
            var length = wire.Properties.Single(p => p.Name == "len");
            Assert.Equal(typeof(double), length.ReturnType);
            Assert.Equal("Wire length", length.UiName);
            // Language is global state, so English is restored in finally even when an assertion
            // fails, keeping other tests' English captions valid.
            LRS.Instance.Language = Language.German;
            try
            {
                Assert.Equal("Drahtlänge", length.UiName);
                Assert.Equal("Draht", wire.UiName);
            }
            finally
            {
                LRS.Instance.Language = Language.English;
            }
            Assert.Null(UvpClassInfo.CreateInstance(typeof(UvcCable)));

            UvcClassAttribute.AddClass(typeof(UvcCable));
            Assert.True(UvcClassAttribute.IsClassMarked(typeof(UvcCable)));
            Assert.Equal(typeof(UvcCable), UvcClassAttribute.GetTypeByUvcClassAttributeName("cable"));
            Assert.Equal(new[] { "Cores" }, ReflectionUtilities.GetUvcProperties(typeof(UvcCable)));
            Assert.Equal(typeof(string), ReflectionUtilities.GetEnumeratedType(typeof(IEnumerable<string>)));
            // The element type is expected to be the closest common base of the items:
            // ArgumentException and InvalidOperationException both derive from SystemException. An
            // empty list yields an object array.
            Assert.IsType<SystemException[]>(GeneralUtilities.ArrayListToTypedArray(new System.Collections.ArrayList { new ArgumentException(), new InvalidOperationException() }));
            Assert.Empty((object[])GeneralUtilities.ArrayListToTypedArray(new System.Collections.ArrayList()));
            Assert.Equal("Sum", DcAggregationFunctions.Sum.toString());
            // The Unset member renders as an empty string rather than its name.
            Assert.Equal("", DcAggregationFunctions.Unset.toString());
        }

        [Fact]
        public void BindingAndReportColumns_ReadValuesCaptionsAndIcons()
        {
            // The attribute read below is pointed at this namespace before its caption is fetched.
            Translations.AddStrings("ReportTexts", ("Colour", "Insulation colour", "Isolationsfarbe"));
            var wire = new UvpWire { Colour = "red" };
            var tracked = new Tracked { Name = "W1" };
            var name = new BindableProperty<string>(tracked, nameof(Tracked.Name));
            Assert.Equal("W1", name.GetData());
            var seen = new List<string>();
            // The handler reads the bound value back, so the list shows what the binding returns
            // while the event fires, which must already be the new value.
            name.PropertyChanged += (s, e) => seen.Add(name.GetData());
            tracked.Name = "W2";
            Assert.Equal(new[] { "W2" }, seen);

            var column = (ReportableAttribute)typeof(UvpWire).GetProperty(nameof(UvpWire.Colour)).GetCustomAttributes(typeof(ReportableAttribute), false)[0];
            column.LRSNamespace = "ReportTexts";
            Assert.Equal("Insulation colour", column.GetCaption());
            Assert.Equal(16, column.GetColumnImage().Width);
            Assert.Null(ReportableIconManager.GetReportableIcon("Unknown"));
            Assert.NotNull(ReportableIconManager.GetReportableIcon("PlaceAccessoryGraphically"));
            // A default attribute has no caption key, so no caption is expected.
            Assert.Null(new ReportableAttribute().GetCaption());
        }

        [Fact]
        public void NotifyPropertyOnce_RaisesModifiedOnceAndEveryChange()
        {
            var tracked = new Tracked();
            int modified = 0;
            var changes = new List<string>();
            tracked.AfterModified += (s, e) => modified++;
            tracked.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            tracked.Name = "a";
            tracked.Name = "b";
            // Passing the property through a lambda adds a third "Name" change. AfterModified is
            // still counted only once across all three changes.
            tracked.OnPropertyChangedExpr(() => tracked.Name);
            Assert.Equal(1, modified);
            Assert.True(tracked.IsModified);
            Assert.Equal(new[] { "Name", "Name", "Name" }, changes);
        }

        [Fact]
        public void EqualityHelpers_DecideSetMembership()
        {
            // Strings are equal when their lengths match and are hashed by length. "ab" and "cd"
            // collapse into one element, "xyz" stays separate, so the count is 2.
            var byLength = new HashSet<string>(EqualityFactory.Create<string>((a, b) => a.Length == b.Length, s => s.Length)) { "ab", "cd", "xyz" };
            Assert.Equal(2, byLength.Count);

            var first = new Uri("http://a/");
            // Two equal Uri values remain distinct because this comparer compares references, not
            // value equality.
            var byReference = new HashSet<Uri>(ObjectReferenceComparer<Uri>.Instance) { first, new Uri("http://a/") };
            Assert.Equal(2, byReference.Count);
            Assert.Contains(first, byReference);
        }

        [Fact]
        public void IOTools_BuildsPathsAndListsFiles()
        {
            // A unique directory name keeps concurrent or earlier runs from interfering.
            var root = Path.Combine(Path.GetTempPath(), "iotools-" + Guid.NewGuid().ToString("N"));
            var sub = IOTools.Build(root, "sub");
            IOTools.CreateDirectory(sub);
            try
            {
                File.WriteAllText(IOTools.Build(root, "a.txt"), "");
                File.WriteAllText(IOTools.Build(sub, "b.txt"), "");
                // A trailing empty segment makes the built path end with a directory separator.
                Assert.Equal(root + Path.DirectorySeparatorChar + "sub" + Path.DirectorySeparatorChar, IOTools.Build(root, "sub", ""));
                Assert.Equal(root, IOTools.GetDir(IOTools.Build(root, "a.txt")));
                Assert.Equal("txt", IOTools.GetExtension("a.txt"));
                Assert.Equal(new[] { "a.txt" }, IOTools.GetDirFiles(root, "*.txt", false).Select(Path.GetFileName));
                Assert.Equal(new[] { "a.txt", "b.txt" }, IOTools.GetDirFiles(root, "*.txt", true).Select(Path.GetFileName).OrderBy(n => n));
                // A missing directory is expected to yield an empty list rather than an exception.
                Assert.Empty(IOTools.GetDirFiles(IOTools.Build(root, "missing"), "*", true));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void PlatformUtils_ListsSupportedInstallationsByVariantPriority()
        {
            var list = Path.GetTempFileName();
            // Each line reads variant|version|bin path. The expected result keeps only the 2.9
            // entries and drops 2.10.0, 2.8.9, the Harness line and the unparsable version.
            // Variants come out in a fixed variant order, not file order, and the returned paths
            // lose their trailing Bin folder.
            File.WriteAllLines(list, new[]
            {
                @"Fluid|2.9.1|C:\Q\Fluid\2.9.1\Bin",
                @"Electric P8|2.9.4|C:\Q\Electric P8\2.9.4\Bin",
                @"Electric P8|2.10.0|C:\Q\Electric P8\2.10.0\Bin",
                @"Electric P8|2.8.9|C:\Q\Electric P8\2.8.9\Bin",
                @"Harness|2.9.2|C:\Q\Harness\2.9.2\Bin",
                @"Pro Panel|not a version|C:\Q\Pro Panel\x\Bin",
            });
            // The environment variable tells the lookup where the listing is. It is cleared in
            // finally so later tests see no listing.
            Environment.SetEnvironmentVariable("QUADATO_INSTALLATIONS", list);
            try
            {
                Assert.Equal(new[] { @"2.9.4 C:\Q\Electric P8\2.9.4", @"2.9.1 C:\Q\Fluid\2.9.1" },
                    PlatformUtils.GetQuadatoBinPaths().Select(p => p.Item1 + " " + p.Item2));
                Assert.Equal(new[] { "QUADATO Electric P8", "QUADATO Fluid" }, PlatformUtils.GetQuadatoBinPathsWithNames().Select(p => p.Key));
            }
            finally
            {
                Environment.SetEnvironmentVariable("QUADATO_INSTALLATIONS", null);
                File.Delete(list);
            }
        }

        [Fact]
        public void PlatformUtils_KeepsTheVersionOrderWithinAVariant()
        {
            var list = Path.GetTempFileName();
            var electric = Enumerable.Range(0, 20).Select(i => @"Electric P8|2.9." + i + @"|C:\Q\E\2.9." + i + @"\Bin").ToList();
            // The lines are reversed, so the second variant appears first in the file and each
            // variant's versions descend.
            File.WriteAllLines(list, electric.Concat(new[] { @"Fluid|2.9.3|C:\Q\F\2.9.3\Bin", @"Fluid|2.9.1|C:\Q\F\2.9.1\Bin" }).Reverse());
            Environment.SetEnvironmentVariable("QUADATO_INSTALLATIONS", list);
            try
            {
                // The expected order is the first variant's versions ascending from 2.9.0 to
                // 2.9.19, then the second variant's 2.9.1 and 2.9.3. Versions are ordered
                // numerically, so 2.9.10 follows 2.9.9; text order would place it after 2.9.1.
                var expected = Enumerable.Range(0, 20).Select(i => "2.9." + i).Concat(new[] { "2.9.1", "2.9.3" });
                Assert.Equal(expected, PlatformUtils.GetQuadatoBinPaths().Select(p => p.Item1.ToString()));
            }
            finally
            {
                Environment.SetEnvironmentVariable("QUADATO_INSTALLATIONS", null);
                File.Delete(list);
            }
        }

        [Fact]
        public void SmallUtilities_KeepTheirRules()
        {
            var seen = new List<string>();
            // The Cable instance is expected to reach the Part handler, null goes to the Null
            // handler, and the string falls through to Default.
            var typeSwitch = new TypeSwitch()
                .Case<int>(i => seen.Add("int " + i))
                .CaseIs<Part>(p => seen.Add("part " + p.Name), true)
                .Null(() => seen.Add("null"))
                .Default(o => seen.Add("other"));
            foreach (var value in new object[] { 3, new Cable { Name = "C" }, null, "text" })
            {
                typeSwitch.Evaluate(value);
            }
            Assert.Equal(new[] { "int 3", "part C", "null", "other" }, seen);
            // The returning switch yields the handler's result: "ab".Length is 2.
            Assert.Equal(2, new TypeSwitchReturn<int>().Case<string>(s => s.Length).Evaluate("ab"));

            Assert.Equal(Finish.Glossy, Enum<Finish>.Parse("Glossy"));
            var parsed = Finish.Matte;
            Assert.False(Enum<Finish>.TryParse("Shiny", ref parsed));
            // With "Part(3)" and "part(4)" taken, "Part(5)" is expected, so existing names count
            // as taken regardless of case. With no names taken, the index starts at 1.
            Assert.Equal("Part(5)", StringUtils.GenerateNameWithIndex("Part(3)", new List<string> { "Part(3)", "part(4)" }));
            Assert.Equal("Part(1)", StringUtils.GenerateNameWithIndex("Part", new List<string>()));
            Assert.True(EmailValidator.IsEmailAddressValid("wire.tester@example.com"));
            // The rejected address has both a doubled dot and no dot in its domain part.
            Assert.False(EmailValidator.IsEmailAddressValid("wire..tester@example"));

            var noon = new DateTime(2020, 5, 1, 12, 0, 0, DateTimeKind.Utc);
            // While the returned scope is alive, Universal stays at the fixed time even after
            // sleeping. After disposal it is back within seconds of the real clock.
            using (Timing.FixedTime(noon))
            {
                Thread.Sleep(20);
                Assert.Equal(noon, Timing.Universal);
            }
            Assert.True(Math.Abs((Timing.Universal - DateTime.UtcNow).TotalSeconds) < 5);
            // The numeric value of Platform is expected to equal the pointer size, 4 or 8.
            Assert.Equal(IntPtr.Size, (int)SysUtils.Platform);
        }

        [Fact]
        public void SequentialComparer_FallsThroughToTheNextComparerAndEndsEqual()
        {
            var byLength = Comparer<string>.Create((a, b) => a.Length.CompareTo(b.Length));
            var ordinal = Comparer<string>.Create(string.CompareOrdinal);
            // "ab" and "aa" tie on length, so the ordinal comparer decides, and 'b' > 'a' gives a
            // positive result. For "b" versus "aa", length alone decides.
            Assert.True(new SequentialComparer<string>(new[] { byLength, ordinal }).Compare("ab", "aa") > 0);
            Assert.True(new SequentialComparer<string>(new[] { byLength, ordinal }).Compare("b", "aa") < 0);
            // When every comparer ties, or there are none, the result is 0.
            Assert.Equal(0, new SequentialComparer<string>(new[] { byLength }).Compare("ab", "cd"));
            Assert.Equal(0, new SequentialComparer<string>(new IComparer<string>[0]).Compare("x", "x"));
        }

        [Fact]
        public void Locks_ExcludeReadersDuringAWriteAndGuardASingleInstance()
        {
            var locker = new ReaderWriterLockSlim();
            var readerEntered = new ManualResetEventSlim();
            Thread reader;
            // The write lock is held until disposal, so the reader thread must not enter within
            // 200 ms. After release it must enter within 5 seconds. The reader runs as a
            // background thread so a stuck reader cannot keep the process alive.
            using (new WriteLock(locker))
            {
                reader = new Thread(() => { using (new ReadOnlyLock(locker)) readerEntered.Set(); }) { IsBackground = true };
                reader.Start();
                Assert.False(readerEntered.Wait(200));
            }
            Assert.True(readerEntered.Wait(5000));

            var name = "harness-test-" + Guid.NewGuid().ToString("N");
            using (var first = new InstanceLock(name))
            {
                Assert.True(first.FirstInstance);
                // The second lock is taken on another thread while the first is held; it must not
                // report first instance.
                Assert.False(OnOtherThread(() => new InstanceLock(name).FirstInstance));
            }
            Assert.True(OnOtherThread(() => { using (var again = new InstanceLock(name)) return again.FirstInstance; }));
            // This thread exits without disposing its lock, yet the next lock on this thread is
            // still expected to report first instance.
            OnOtherThread(() => new InstanceLock(name).FirstInstance);
            using (var afterAbandoned = new InstanceLock(name))
            {
                Assert.True(afterAbandoned.FirstInstance);
            }
        }

        /// <summary>
        /// Runs the work on a new thread and joins it, so the result is complete before it is
        /// returned.
        /// </summary>
        private static T OnOtherThread<T>(Func<T> work)
        {
            T result = default(T);
            var thread = new Thread(() => result = work());
            thread.Start();
            thread.Join();
            return result;
        }
    }
}
