/*
 * Builds small Windows Forms whose components are registered with a LangRes, supplies translations
 * to LRS from a zip file, an XML element, resource providers and a debug folder, and checks that
 * texts, tooltips, menu items, columns and recipe-defined properties come back in the expected
 * language. TranslatedForm owns one Container, so each LangRes and ToolTip is disposed with its
 * form. Several tests write files next to the library or change static state on LRS, Recipe and
 * CommonFlags, and restore what they can in finally blocks. NewLrs builds a fresh LRS so that
 * files written just before are read.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using QUADATO.Harness.Common.Exceptions;
using QUADATO.Harness.Common.LrsSystem;
using QUADATO.Harness.Common.LrsSystem.LangResImpl;
using Xunit;
using Action = QUADATO.Harness.Common.Actions.Action;

namespace QUADATO.Harness.Common.Tests
{
    /// <summary>
    /// A form as the designer writes it: every translatable component registered with its LangRes,
    /// which loads the texts when initialisation ends.
    /// </summary>
    internal abstract class TranslatedForm : Form
    {
        /// <summary>
        /// Passed to every LangRes and ToolTip, so Dispose below releases them together with the
        /// form.
        /// </summary>
        protected readonly Container Components = new Container();

        protected LangRes Register(string ns, bool callInEndInit, params IComponent[] components)
        {
            // CallInEndInit decides whether EndInit loads the texts; with false the caller must
            // call LRS.Load itself, as the test-mode test does.
            var res = new LangRes(Components) { CallInEndInit = callInEndInit };
            ((ISupportInitialize)res).BeginInit();
            // Components are marked between BeginInit and EndInit, in the order designer code
            // uses, so everything is known before loading starts.
            foreach (var component in components)
            {
                res.SetLRSable(component, LRSOption.Yes);
            }
            // Namespace and Parent must be set before EndInit, because loading may happen there;
            // the expected keys start with the form's class name, as in "OrderForm.ok".
            res.Namespace = ns;
            res.Parent = this;
            ((ISupportInitialize)res).EndInit();
            return res;
        }

        protected override void Dispose(bool disposing)
        {
            // The container goes first, so the LangRes and tooltips are released before the form's
            // own controls.
            Components.Dispose();
            base.Dispose(disposing);
        }
    }

    internal class OrderForm : TranslatedForm
    {
        public readonly Button Ok = new Button { Name = "ok", Text = "OK" };
        public readonly ListView List = new ListView { Name = "list" };
        public readonly ColumnHeader Column = new ColumnHeader { Text = "Name" };
        public readonly Action Save = new Action { Name = "save", Text = "Save" };
        public readonly ToolTip Tips;
        public readonly LangRes Res;

        /// <summary>
        /// Pass callInEndInit false to leave the texts untouched until LRS.Load is called.
        /// </summary>
        public OrderForm(string ns, bool callInEndInit = true)
        {
            Tips = new ToolTip(Components);
            Text = "Order";
            List.Columns.Add(Column);
            Controls.Add(Ok);
            Controls.Add(List);
            Tips.SetToolTip(Ok, "Accept");
            // Registered last, after every text and tooltip is set, so the translations overwrite
            // them; the form itself is registered too and takes the key "OrderForm".
            Res = Register(ns, callInEndInit, this, Ok, List, Column, Tips, Save);
        }
    }

    /// <summary>
    /// A form with a main menu and a context menu, every item registered with its LangRes.
    /// </summary>
    internal class MenuForm : TranslatedForm
    {
        public readonly Button Ok = new Button { Name = "ok", Text = "OK" };
        public readonly MenuItem File = new MenuItem("File") { Name = "file" };
        public readonly MenuItem Exit = new MenuItem("Exit") { Name = "exit" };
        public readonly ContextMenuStrip Context = new ContextMenuStrip { Name = "context" };
        public readonly ToolStripMenuItem Copy = new ToolStripMenuItem("Copy") { Name = "copy" };
        public readonly ToolTip Tips;

        public MenuForm(string ns)
        {
            Tips = new ToolTip(Components);
            // The main menu's name is the key root:
            // "MenuForm.mainMenu#MenuItems[file].MenuItems[exit].Text" reaches Exit through File
            // by item name.
            var main = new MainMenu { Name = "mainMenu" };
            File.MenuItems.Add(Exit);
            // A separator with no name, so no key addresses it.
            File.MenuItems.Add(new MenuItem("-"));
            main.MenuItems.Add(File);
            Menu = main;
            // Context-menu items are addressed the same way, as "context#Items[copy].Text".
            Context.Items.Add(Copy);
            Controls.Add(Ok);
            Tips.SetToolTip(Ok, "Accept");
            Register(ns, true, this, Ok, Tips, main, File, Exit, Context, Copy);
        }
    }

    public class FailedToOpenException : MultiLangException
    {
        public FailedToOpenException(string details) : base(details)
        {
            // Makes the message a lookup in namespace OpenErrors; the test below stores it under
            // the class name.
            _lrsNamespace = "OpenErrors";
        }
    }

    public class LanguageResourceTests
    {
        /// <summary>
        /// Folder that resources.lrs and lrsmagic.ini are written to, where a new LRS looks for
        /// them.
        /// </summary>
        private static readonly string LibraryFolder = Path.GetDirectoryName(typeof(LRS).Assembly.Location);

        /// <summary>
        /// A new LRS reads the files next to the library, as the shared instance did when it was
        /// created.
        /// </summary>
        private static LRS NewLrs() => (LRS)Activator.CreateInstance(typeof(LRS), true);

        [Fact]
        public void LRS_TranslatesByNamespaceKeyAndLanguage()
        {
            var zipPath = Path.Combine(LibraryFolder, "resources.lrs");
            using (var zip = new ZipOutputStream(File.Create(zipPath)))
            {
                foreach (var language in new[] { "en-US", "de-DE" })
                {
                    // Entry names take the form namespace, "-STRINGS_", language, so these entries
                    // serve namespace ZipTexts.
                    zip.PutNextEntry(new ZipEntry("ZipTexts-STRINGS_" + language + ".xml"));
                    // Both entries receive the same bytes, built from the same key, English and
                    // German triples.
                    var bytes = Encoding.UTF8.GetBytes(Translations.Xml(("open", "Open", "Öffnen"), ("Finish.Glossy", "glossy", "glänzend")));
                    zip.Write(bytes, 0, bytes.Length);
                }
            }
            try
            {
                // Created only after the zip is closed, so this instance reads it.
                var lrs = NewLrs();
                Assert.Equal("Open", lrs["ZipTexts", "open", "?"]);
                Assert.Equal("Öffnen", lrs["ZipTexts", "open", "?", Language.German]);
                // An unknown key returns the given default unchanged.
                Assert.Equal("fallback", lrs["ZipTexts", "missing", "fallback"]);
                Assert.Equal("glossy", lrs.GetEnum("ZipTexts", Finish.Glossy));
                // Matte has no entry, so GetEnum returns "#" followed by the member name.
                Assert.Equal("#Matte", lrs.GetEnum("ZipTexts", Finish.Matte));
                Assert.Equal("CTRL+SHIFT+F5", lrs.ShortCut(Keys.Control | Keys.Shift | Keys.F5));

                var document = new XmlDocument();
                // The root name follows the same namespace plus "-STRINGS" form, and an XML
                // comment is placed before each item so the provider has to pass over comment
                // nodes.
                document.LoadXml("<XmlTexts-STRINGS>" + Translations.Xml(("close", "Close", "Schließen")).Replace("<item>", "<!-- exit --><item>") + "</XmlTexts-STRINGS>");
                lrs.AddProvider(new XMLElementProvider(document.DocumentElement));
                // After the switch both the XML provider and the zip answer in German without an
                // explicit language argument.
                lrs.Language = Language.German;
                Assert.Equal("Schließen", lrs["XmlTexts", "close", "?"]);
                Assert.Equal("Öffnen", lrs["ZipTexts", "open", "?"]);
            }
            finally
            {
                // Removed so LRS instances built by later tests do not read it.
                File.Delete(zipPath);
            }
        }

        [Fact]
        public void LangRes_TranslatesAFormsTextsToolTipsAndRecipeProperties()
        {
            // Key forms: the form's class name alone, ".ok" for a component, "#ToolTip" for its
            // tooltip, and "#Columns[0].Text" for a property path indexed by position.
            Translations.Add("FormTexts",
                ("OrderForm", "Purchase order", "Bestellung"),
                ("OrderForm.ok", "Confirm", "Bestätigen"),
                ("OrderForm.ok#ToolTip", "Accept the order", "Bestellung annehmen"),
                ("OrderForm.list#Columns[0].Text", "Part", "Teil"),
                ("OrderForm.save", "Store", "Speichern"));
            using (var form = new OrderForm("FormTexts"))
            {
                // No language is chosen, so the English texts are expected.
                Assert.Equal("Purchase order", form.Text);
                Assert.Equal("Confirm", form.Ok.Text);
                Assert.Equal("Accept the order", form.Tips.GetToolTip(form.Ok));
                Assert.Equal("Part", form.Column.Text);
                Assert.Equal("Store", form.Save.Text);
            }

            // A recipe given with the provider is used for its namespace.
            LRS.Instance.AddProvider(new ResourceProvider(new[] { "RecipeTexts" }, new[] { Translations.Xml(("OrderForm.ok#AccessibleName", "Accept button", "Annehmen")) }),
                Recipe.Load("<Recipe xmlns='QUADATO.Harness.Core.LangRes.Recipe'><Step ClassName='System.Windows.Forms.Button'><Definition>AccessibleName</Definition></Step></Recipe>"));
            // The recipe makes Button.AccessibleName translatable, so
            // "OrderForm.ok#AccessibleName" is applied here.
            using (var form = new OrderForm("RecipeTexts"))
            {
                Assert.Equal("Accept button", form.Ok.AccessibleName);
            }
        }

        [Fact]
        public void LangRes_CodesLineBreaksAndTranslatesMenusAndContextMenus()
        {
            // "$N$" in a stored text becomes Environment.NewLine, in control texts and tooltips
            // alike.
            Translations.Add("MenuTexts",
                ("MenuForm.ok", "Two$N$lines", "Zwei$N$Zeilen"),
                ("MenuForm.ok#ToolTip", "Accept$N$all", "Alles$N$annehmen"),
                ("MenuForm.mainMenu#MenuItems[file].Text", "Project", "Projekt"),
                ("MenuForm.mainMenu#MenuItems[file].MenuItems[exit].Text", "Quit", "Beenden"),
                ("MenuForm.context#Items[copy].Text", "Copy row", "Zeile kopieren"));
            using (var form = new MenuForm("MenuTexts"))
            {
                Assert.Equal("Two" + Environment.NewLine + "lines", form.Ok.Text);
                Assert.Equal("Accept" + Environment.NewLine + "all", form.Tips.GetToolTip(form.Ok));
                Assert.Equal("Project", form.File.Text);
                Assert.Equal("Quit", form.Exit.Text);
                Assert.Equal("Copy row", form.Copy.Text);
            }
        }

        [Fact]
        public void RecipePathEndingInAKeyedIndex_SetsTheIndexedItems()
        {
            // An empty recipe is merged first; the next merge still adds the LinesControl step to
            // the shared default recipe.
            Recipe.DefaultRecipe.MergeWith(Recipe.Load("<Recipe xmlns='QUADATO.Harness.Core.LangRes.Recipe'/>"));
            Recipe.DefaultRecipe.MergeWith(Recipe.Load(
                "<Recipe xmlns='QUADATO.Harness.Core.LangRes.Recipe'><Step ClassName='" + typeof(LinesControl).FullName +
                "'><Definition>Lines[Length]</Definition></Step></Recipe>"));
            // Only items 1 and 2 have keys: {"x", "a", "bb"} should become {"x", "one", "two"},
            // with item 0 left as it was.
            Translations.Add("LinesTexts", ("LinesForm.lines#Lines[1]", "one", "eins"), ("LinesForm.lines#Lines[2]", "two", "zwei"));
            using (var form = new LinesForm())
            {
                Assert.Equal(new[] { "x", "one", "two" }, form.Lines.Lines);
            }
        }

        internal class LinesControl : Control
        {
            /// <summary>
            /// Three starting items, so the untouched first item can be told apart from the
            /// replaced ones.
            /// </summary>
            public System.Collections.ObjectModel.Collection<string> Lines { get; } =
                new System.Collections.ObjectModel.Collection<string> { "x", "a", "bb" };
        }

        internal class LinesForm : TranslatedForm
        {
            public readonly LinesControl Lines = new LinesControl { Name = "lines" };

            public LinesForm()
            {
                Controls.Add(Lines);
                Register("LinesTexts", true, this, Lines);
            }
        }

        [Fact]
        public void DebugProvider_InSaveMode_WritesTheCollectedTextsAndReadsThemBack()
        {
            // The solution folder sol holds the project folder bin; the saved texts go to sol/LRS,
            // which the next provider started from bin reads as the solution's own LRS folder.
            var root = Path.Combine(Path.GetTempPath(), "lrs-save-" + Guid.NewGuid().ToString("N"));
            // The start folder sol/bin is created; sol/LRS is left for Save to write.
            var start = Path.Combine(root, "sol", "bin");
            Directory.CreateDirectory(start);
            var lrs = LRS.Instance;
            // Set together with SAVEMODE below; both are reset in finally, since LRS.Instance and
            // the flag are shared by every test.
            CommonFlags.DEBUG = true;
            try
            {
                lrs.ClearProviders();
                lrs.AddProvider(new DebugProvider(start));
                lrs.SAVEMODE = true;
                // In save mode an unknown key comes back as the default with an "@" in front, and
                // that value is what Save writes.
                Assert.Equal("@Hello", lrs["SaveTexts", "greeting", "Hello"]);
                lrs.Save();

                // A second provider from the same start folder reads the saved file, proving the
                // write landed where it looks.
                var items = new DebugProvider(start).LoadNamespace(LRS.GetStringNS("SaveTexts"), Language.English).ToList();
                Assert.Equal("@Hello", Assert.Single(items, i => i.ID == "greeting").Value);
            }
            finally
            {
                lrs.SAVEMODE = false;
                CommonFlags.DEBUG = false;
                // Providers are cleared again, so the debug folder is not used after it is
                // deleted.
                lrs.ClearProviders();
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void TestMode_FromLrsmagicIni_ShowsInTheFormsTexts()
        {
            Assert.NotNull(LRS.Instance);
            var ini = Path.Combine(LibraryFolder, "lrsmagic.ini");
            // Lines: a comment, the mode name, then the language as its numeric enum value.
            File.WriteAllLines(ini, new[] { "# mode, then language", "Longest", ((int)Language.German).ToString() });
            try
            {
                var lrs = NewLrs();
                // The new LRS reads the ini while being created, turns on test mode and opens a
                // TestModeForm window.
                Assert.True(lrs.TestMode);
                var window = Assert.Single(Application.OpenForms.Cast<Form>(), f => f.GetType().Name == "TestModeForm");
                // One provider serves both the form namespace and its string namespace.
                lrs.AddProvider(new ResourceProvider(new[] { "TestModeTexts", LRS.GetStringNS("TestModeTexts") }, new[] { Translations.Xml(
                    ("OrderForm.ok", "Confirm", "Bestätigen"),
                    ("OrderForm.save", "Save", "Speichern unter")), Translations.Xml(("key", "Key", "Schlüsselwort")) }));
                using (var form = new OrderForm("TestModeTexts", false))
                {
                    // Loading is explicit because the form was built with callInEndInit false;
                    // with mode Longest and German both texts come out as the German ones, which
                    // are also the longer ones.
                    lrs.Load(form.Res);
                    Assert.Equal("Bestätigen", form.Ok.Text);
                    Assert.Equal("Speichern unter", form.Save.Text);
                }
                // Mode Normal and English picked in the window reach the next form.
                ((ComboBox)window.Controls.Find("cmbMode", true).Single()).SelectedIndex = 0;
                ((ComboBox)window.Controls.Find("cmbLanguage", true).Single()).SelectedItem = Language.English;
                // Closing the window applies the chosen mode and language to forms loaded after
                // it.
                window.Close();
                using (var form = new OrderForm("TestModeTexts", false))
                {
                    lrs.Load(form.Res);
                    Assert.Equal("Confirm", form.Ok.Text);
                }
                // Outside a form a lookup from code is not decorated, also after a disabled LangRes.
                using (var form = new OrderForm("TestModeTexts", false))
                {
                    // Disabling the LangRes before Load is followed by a lookup from code, which
                    // must still return the plain English text.
                    form.Res.Enabled = false;
                    lrs.Load(form.Res);
                    Assert.Equal("Key", lrs["TestModeTexts", "key", "?"]);
                }
            }
            finally
            {
                File.Delete(ini);
                // _TestMode is static, so it is reset by reflection to keep later tests out of
                // test mode.
                typeof(LRS).GetField("_TestMode", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            }
        }

        [Fact]
        public void ExceptionMessagesAndDisplayNames_ComeFromLRS()
        {
            Translations.AddStrings("OpenErrors", (nameof(FailedToOpenException), "The file could not be opened", "Datei nicht geöffnet"));
            Translations.AddStrings("Props", ("weight", "Weight", "Gewicht"));
            // The message is the stored text followed by the details in square brackets.
            Assert.Equal("The file could not be opened [a.txt]", new FailedToOpenException("a.txt").Message);
            Assert.Equal("Weight", new LRSedAttribute("Props", "weight").DisplayName);
            // An unknown key gives the key itself as the display name.
            Assert.Equal("height", new LRSedAttribute("Props", "height").DisplayName);
        }
    }
}
