/*
 * Tests the message-box façade, the red pill developer mode and the autocheck switch, all of which
 * are process-wide static state. The message-box tests swap in either the console provider, with
 * standard input and output redirected, or a recording provider that always answers OK. The red
 * pill flag is reset in a finally block so later tests start with the mode off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using QUADATO.Harness.Common.Autocheck;
using QUADATO.Harness.Common.Messaging;
using QUADATO.Harness.Common.Trace;
using Xunit;

namespace QUADATO.Harness.Common.Tests
{
    public class MessagingTests
    {
        /// <summary>
        /// Records what would be shown and answers with a fixed button.
        /// </summary>
        private class RecordingProvider : IMsgBoxUIProvider
        {
            /// <summary>
            /// Each entry is the type, buttons and message joined by spaces; the StartsWith checks
            /// below match that layout.
            /// </summary>
            public readonly List<string> Shown = new List<string>();

            public DialogResult ShowMessage(string message, UnifiedMessageBox.Buttons buttons, UnifiedMessageBox.Type type)
            {
                Shown.Add(type + " " + buttons + " " + message);
                return DialogResult.OK;
            }
        }

        [Fact]
        public void UnifiedMessageBox_ShowsTranslatedTextsThroughTheConsoleProvider()
        {
            // Registers the "overwrite" text so Warning can find it by namespace and key; {0} is
            // filled from the trailing argument "a.txt".
            Translations.AddStrings("Dialogs", ("overwrite", "Overwrite {0}?", "{0} überschreiben?"));
            var output = new StringWriter();
            var oldOut = Console.Out;
            var oldIn = Console.In;
            Console.SetOut(output);
            // "maybe" is no valid answer, so the console provider asks again, which the doubled
            // "Yes/No? " prompt in the output shows. The second line, "n", then gives No.
            Console.SetIn(new StringReader("maybe\nn\n"));
            try
            {
                UnifiedMessageBox.Init("Harness", UnifiedMessageBox.StandardProviders.CONSOLE);
                Assert.Equal(DialogResult.No, UnifiedMessageBox.Warning(UnifiedMessageBox.Buttons.YES_NO, "Dialogs", "overwrite", "a.txt"));
                // A key with no translation is shown as given and answered with OK.
                Assert.Equal(DialogResult.OK, UnifiedMessageBox.Info("untranslated.key"));
                // Both input lines are already used here, and the call is expected to return None.
                Assert.Equal(DialogResult.None, UnifiedMessageBox.Error(UnifiedMessageBox.Buttons.RETRY_CANCEL, "stop"));
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetIn(oldIn);
            }
            var text = output.ToString();
            Assert.Contains("Harness WARNING: Overwrite a.txt?", text);
            Assert.Contains("Yes/No? Yes/No? ", text);
            Assert.Contains("Harness INFO: untranslated.key", text);
        }

        [Fact]
        public void RedPillMode_TakesItsSwitchesAndShowsAssertsOnlyWhenActive()
        {
            // The switch is matched after trimming and regardless of case, and removed from the
            // returned arguments; finding it turns the mode on.
            Assert.Equal(new[] { "a", "b" }, RedPillMod.ParseArgs(new[] { "a", " /redpill ", "b" }));
            Assert.True(RedPillMod.IsActive);
            var provider = new RecordingProvider();
            UnifiedMessageBox.Provider = provider;
            var log = new CachingTraceListener();
            System.Diagnostics.Trace.Listeners.Add(log);
            try
            {
                // Assert returns true when the condition fails and was reported, and false when
                // the condition holds. Only the failing call reaches the provider.
                Assert.True(RedPillMod.Assert(false, "dev.test", "wire missing", false));
                Assert.False(RedPillMod.Assert(true, "dev.test", "never shown"));
                // Reported as an error under the fixed issuer ISSUER_PET, giving the second shown
                // entry.
                RedPillMod.FailByPET("boom");
                Assert.Equal(2, provider.Shown.Count);
                Assert.StartsWith("WARNING OK Red Pill Warning from 'dev.test':\nwire missing", provider.Shown[0]);
                Assert.StartsWith("ERROR OK Red Pill Error from '" + RedPillMod.ISSUER_PET + "':\nboom", provider.Shown[1]);

                // /NoRedPill is removed too and turns the mode off. With the mode off, the failing
                // assert below goes to the trace log instead of the provider, so the shown count
                // stays at 2.
                Assert.Empty(RedPillMod.ParseArgs(new[] { "/NoRedPill" }));
                Assert.True(RedPillMod.Assert(false, "dev.test", "only logged", false, true));
                Assert.Equal(2, provider.Shown.Count);
                Assert.Contains("only logged", log.CurrentContent);
            }
            finally
            {
                // Set directly so red pill mode cannot leak into other tests, which share this
                // static flag.
                CommonFlags.RedPill = false;
                System.Diagnostics.Trace.Listeners.Remove(log);
            }

            // The switch is removed from the arguments and sets NoLibraryConnection.
            Assert.Equal(new[] { "x" }, TestAutomation.ParseArgs(new[] { "/TESTAUTOMATION", "x" }));
            Assert.True(TestAutomation.NoLibraryConnection);
        }

        private class WireCountCheck : IAutocheck
        {
            /// <summary>
            /// Only events with this trigger run the check.
            /// </summary>
            public Trigger CheckTrigger => Trigger.StudioAfterCommand;
            public string LastMessage { get; private set; }

            public bool Check(IAutocheckContext context)
            {
                LastMessage = "wire count differs";
                return false;
            }
        }

        [Fact]
        public void Autocheck_RunsRegisteredChecksOnlyWhenSwitchedOn()
        {
            var check = new WireCountCheck();
            check.Register();
            // Autocheck is not switched on yet, so the event passes without calling Check and
            // LastMessage stays null.
            Assert.True(Autocheck.Autocheck.Instance.TriggerEvent(Trigger.StudioAfterCommand, null));
            Assert.Null(check.LastMessage);

            // /Autocheck turns checking on and is removed from the arguments. From now on the
            // failing check makes TriggerEvent return false.
            Assert.Equal(new[] { "project.hpd" }, Autocheck.Autocheck.ParseArgs(new[] { "/Autocheck", "project.hpd" }));
            Assert.False(Autocheck.Autocheck.Instance.TriggerEvent(Trigger.StudioAfterCommand, null));
            Assert.Equal("wire count differs", check.LastMessage);
            // No check is registered for Trigger.None, so this event passes.
            Assert.True(Autocheck.Autocheck.Instance.TriggerEvent(Trigger.None, null));
        }
    }
}
