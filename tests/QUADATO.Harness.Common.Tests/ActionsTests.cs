/*
 * Tests for the action layer. One Action is bound through an ActionListProvider to a Button and a
 * ToolStripButton, and both controls are expected to take its text, tooltip and enabled state. Its
 * Execute handlers are expected to run on clicks, on Invoke and on its shortcut key. Key presses
 * go through a form subclass that calls OnKeyDown directly, and the shortcut runs the action only
 * after the provider is enabled. A second test checks that handlers run once each, in the order
 * they were added, and that a removed one no longer runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QUADATO.Harness.Common.Actions;
using QUADATO.Harness.Common.Extensions;
using Xunit;
using Action = QUADATO.Harness.Common.Actions.Action;

namespace QUADATO.Harness.Common.Tests
{
    public class ActionsTests
    {
        /// <summary>
        /// Exposes the protected OnKeyDown so the test can send a key press without a real
        /// keyboard.
        /// </summary>
        private class KeyForm : Form
        {
            public void Press(Keys keys) => OnKeyDown(new KeyEventArgs(keys));
        }

        [Fact]
        public void Action_DrivesItsButtonsAndRunsFromClicksAndShortcuts()
        {
            using (var form = new KeyForm())
            using (var provider = new ActionListProvider())
            {
                var button = new Button();
                var strip = new ToolStrip();
                var toolButton = new ToolStripButton();
                strip.Items.Add(toolButton);
                form.Controls.Add(button);
                form.Controls.Add(strip);

                int runs = 0;
                var save = new Action("save", "Save", provider) { ToolTipText = "Save the project", ShortCut = Keys.Control | Keys.S, GlobalShortCut = true };
                save.Execute += (s, e) => runs++;
                provider.SetAction(button, save);
                provider.SetAction(toolButton, save);
                // The shortcut presses below go to this form, so the provider gets it as parent
                // and sets up its keys before the form is shown.
                provider.Parent = form;
                provider.InitKeys();
                form.Show();

                Assert.Equal("Save", button.Text);
                Assert.Equal("Save", toolButton.Text);
                // The tooltip is expected to be ToolTipText, two spaces, then the shortcut in
                // square brackets, upper case, with '+' between the keys.
                Assert.Equal("Save the project  [CTRL+S]", toolButton.ToolTipText);
                save.Enabled = false;
                Assert.False(button.Enabled);
                Assert.False(toolButton.Enabled);
                save.Enabled = true;

                button.PerformClick();
                toolButton.PerformClick();
                save.Invoke(this);
                // Two clicks and one direct Invoke give three runs.
                Assert.Equal(3, runs);

                // While the provider is not enabled, the shortcut is expected to do nothing. Once
                // Enabled is set, the same press runs the action, making four.
                form.Press(Keys.Control | Keys.S);
                Assert.Equal(3, runs);
                provider.Enabled = true;
                form.Press(Keys.Control | Keys.S);
                Assert.Equal(4, runs);

                // A key registered under a mapped action name is expected to become the ShortCut
                // of any action that names that mapping.
                ActionMappedKeyProvider.SetKey("file.open", Keys.Control | Keys.O);
                var open = new Action("open", "Open", provider) { MappedAction = "file.open" };
                Assert.Equal(Keys.Control | Keys.O, open.ShortCut);
            }
        }

        [Fact]
        public void Action_ClickRunsEachHandlerOnceAndNoRemovedOne()
        {
            using (var form = new Form())
            using (var provider = new ActionListProvider())
            {
                var button = new Button();
                form.Controls.Add(button);
                var open = new Action("open", "Open", provider);
                provider.SetAction(button, open);
                form.Show();

                var calls = new List<string>();
                EventHandler second = (s, e) => calls.Add("open2");
                open.Execute += (s, e) => calls.Add("open");
                open.Execute += second;
                open.Execute += (s, e) => calls.Add("open3");
                // The handlers are expected to run once each, in the order they were added.
                button.PerformClick();
                Assert.Equal(new[] { "open", "open2", "open3" }, calls);

                calls.Clear();
                // Removing the delegate held in second drops only that handler; the other two
                // still run in order.
                open.Execute -= second;
                button.PerformClick();
                Assert.Equal(new[] { "open", "open3" }, calls);
            }
        }
    }
}
