/*
 * Tests for the extension and helper methods. They cover string, sequence, XML, byte, number and
 * event helpers, and progress wrappers that must begin and end their display however the
 * enumeration stops. They also cover WinForms helpers for cross-thread invoke and control search,
 * and TypeComparer with its accelerator. ProgressLog is registered in SimpleIoCContainer as the
 * IProgress for the progress test. It is deregistered in finally so it does not remain registered
 * after the test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Common.IoC;
using QUADATO.Harness.Common.Reflection;
using QUADATO.Harness.Common.Utils;
using Xunit;

namespace QUADATO.Harness.Common.Tests
{
    public class ExtensionsTests
    {
        [Flags]
        private enum Pins { None = 0, A = 1, B = 2 }

        /// <summary>
        /// Records the calls a progress display gets.
        /// </summary>
        private class ProgressLog : IProgress
        {
            /// <summary>
            /// Every call that changes the display is logged as a string, while value updates and
            /// queries are ignored. AddProgress always hands out id 1, which the expected log then
            /// shows being removed.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            public void BeginProgress(string caption, bool cancellable) => Calls.Add("begin " + caption + " " + cancellable);
            public int AddProgress() { Calls.Add("add"); return 1; }
            public void RemoveProgress(int progressId) => Calls.Add("remove " + progressId);
            public void DoProgress(float value, string progressCaption, int progressId = 0) { }
            public void DoProgressSynchronously(float value, string progressCaption, int progressId = 0) { }
            public void EndProgress() => Calls.Add("end");
            public void SetCancelable(bool cancelable) { }
            public bool IsCancelled => false;
            public float GetProgress(int index) => 0;
        }

        [Fact]
        public void ExtensionHelpers_KeepTheirRules()
        {
            // With false as the second argument, " Cable " is expected to match "CABLE" despite
            // case and surrounding spaces; the default call does not match.
            Assert.True(" Cable ".Match("CABLE", false));
            Assert.False(" Cable ".Match("CABLE"));
            Assert.Equal("a;b", new[] { "a", "b" }.Aggregate(";"));
            // Truncating to 6 keeps 3 characters and adds "...", for 6 in all. A 7-character
            // string with a limit of 7 or 10 is left unchanged.
            Assert.Equal("Har...", "Harness".Truncate(6, "..."));
            Assert.Equal("Harness", "Harness".Truncate(10, "..."));
            Assert.Equal("Harness", "Harness".Truncate(7, "..."));
            Assert.Equal("x=1", "x={0}".FormatMe(1));

            var shared = new StringBuilder("x");
            var sequence = new[] { new StringBuilder("x"), shared };
            // IndexOf is expected to compare by reference, so an equal-looking StringBuilder is
            // not found.
            Assert.Equal(1, sequence.IndexOf(shared));
            Assert.Equal(-1, sequence.IndexOf(new StringBuilder("x")));
            Assert.Empty(((int[])null).EmptyIfNull());
            // On 1 to 4 the call with (1, 1) is expected to give 2 and 3.
            Assert.Equal(new[] { 2, 3 }, new[] { 1, 2, 3, 4 }.Skip(1, 1));
            // Empty input gives null from MinElement, and a missing key gives null from TryGet,
            // instead of an exception.
            Assert.Null(new string[0].MinElement(t => t.Length));
            Assert.Null(new Dictionary<string, string>().TryGet("missing"));

            var element = XElement.Parse("<part id='7'><name>P</name></part>");
            // Converting to XmlElement and back is expected to keep the element, its attribute and
            // its child.
            Assert.True(XNode.DeepEquals(element, element.ToXmlElement().ToXElement()));
            Assert.True((Pins.A | Pins.B).TestFlag(Pins.B));
            Assert.Equal(new[] { typeof(Cable) }, typeof(Part).GetDerivedTypes(new[] { typeof(Cable).Assembly }));

            // The bytes carry a 32-bit length, so reading from offset 0 is expected to restore the
            // non-ASCII text exactly.
            var bytes = "Žluť".ToByteArrayWithLength32(Encoding.UTF8);
            Assert.Equal("Žluť", bytes.ReadStringWithLength32(0, Encoding.UTF8));
            Assert.Equal("FF0A", new byte[] { 255, 10 }.ToHexString(true));
            // -2 is expected as its 32-bit two's complement, FFFFFFFE.
            Assert.Equal("FFFFFFFE", (-2).ToHexString());
            Assert.Equal(IPAddress.Parse("10.0.0.7"), IPAddress.Parse("10.0.0.7").ToByteArrayIPv4().ReadIPAddressIPv4(0));
            // 100000 and 100001 differ by 0.001 percent and count as equal, while 1.0 and 1.1
            // differ by about ten percent and do not.
            Assert.True(100000.0.EqualsRelative(100001.0));
            Assert.False(1.0.EqualsRelative(1.1));

            string changed = null;
            PropertyChangedEventHandler handler = (s, e) => changed = e.PropertyName;
            handler.Fire(this, "Length");
            Assert.Equal("Length", changed);
            int disposed = 0;
            var first = new Component();
            first.Disposed += (s, e) => disposed++;
            var second = new Component();
            second.Disposed += (s, e) => disposed++;
            // Disposing the combined object is expected to dispose both components, so the counter
            // reaches 2.
            first.WithDisposable(second).Dispose();
            Assert.Equal(2, disposed);
        }

        [Fact]
        public void WithProgress_ShowsAndEndsTheProgressHoweverTheWalkEnds()
        {
            var progress = new ProgressLog();
            SimpleIoCContainer.RegisterConstant(typeof(IProgress), progress);
            try
            {
                // A complete walk logs begin and end, and breaking out early still logs end. A
                // sub-progress adds one entry and removes it. cancellable is true unless given, as
                // the Move entry shows.
                Assert.Equal(new[] { 1, 2 }, new[] { 1, 2 }.WithProgress("Copy", cancellable: false));
                foreach (var item in new[] { 1, 2 }.WithProgress("Move"))
                    break;
                foreach (var item in new[] { 1, 2 }.WithSubProgress(progress))
                    break;
                Assert.Equal(new[] { "begin Copy False", "end", "begin Move True", "end", "add", "remove 1" }, progress.Calls);
            }
            finally
            {
                SimpleIoCContainer.DeRegister(typeof(IProgress));
            }
        }

        [Fact]
        public void UIHelpers_RunOnTheControlsThreadAndFindControls()
        {
            using (var form = new Form())
            {
                var panel = new Panel();
                var box = new TextBox();
                panel.Controls.Add(box);
                form.Controls.Add(panel);
                form.Show();

                int uiThread = Thread.CurrentThread.ManagedThreadId, ranOn = 0;
                // SafeInvoke from a worker is expected to run the action on the form's thread.
                // DoEvents lets that thread handle the call while the test waits for the worker to
                // finish.
                var worker = new Thread(() => form.SafeInvoke(() => ranOn = Thread.CurrentThread.ManagedThreadId));
                worker.Start();
                while (worker.IsAlive)
                {
                    Application.DoEvents();
                }
                Assert.Equal(uiThread, ranOn);
                Assert.Equal(5, form.SafeInvoke<Form, int>(() => 5));

                // Controls are expected depth-first, each parent before its own children.
                Assert.Equal(new Control[] { panel, box }, form.GetAllChildControls());
                // DoEvents lets the focus change be processed before the focused control is
                // queried.
                box.Focus();
                Application.DoEvents();
                Assert.Same(box, ControlUtils.GetFocusedControlWithoutParent(form));
                Assert.Same(box, ControlUtils.FocusedControl(form));

                panel.DrawingSuspend();
                panel.DrawingResume();
            }
        }

        [Fact]
        public void TypeComparer_MatchesExactOrInheritedTypes()
        {
            // ExactType is expected to match Part only. InheritedType also matches Cable but not
            // Blob.
            var exact = new TypeComparer(typeof(Part), MatchType.ExactType);
            var inherited = new TypeComparer(typeof(Part), MatchType.InheritedType);
            Assert.True(exact.Match(typeof(Part)));
            Assert.False(exact.Match(typeof(Cable)));
            Assert.True(inherited.Match(typeof(Cable)));
            Assert.False(inherited.Match(typeof(Blob)));

            var parts = new[] { new Part(), new Cable(), null };
            Assert.Equal(new[] { typeof(Part) }, parts.OfTypes(exact).Select(p => p.GetType()));
            // The null entry is skipped by both filters; the inherited one keeps both the Part and
            // the Cable.
            Assert.Equal(2, parts.OfTypes(inherited).Count());

            // The accelerator is expected to match Cable only after a comparer for Cable has been
            // added.
            var accelerator = new TypeComparerAccelerator(exact);
            Assert.False(accelerator.Contains(typeof(Cable)));
            accelerator.Add(new TypeComparer(typeof(Cable), MatchType.ExactType));
            Assert.True(accelerator.ObjectMatches(new Cable()));
        }
    }
}
