/*
 * Provides a test mode for localized strings: TestModeInfo turns a resolved string into what the
 * UI shows under the selected mode, and TestModeForm lets a user change that mode and language at
 * run time. The form writes into the same TestModeInfo instance it was given, so a combo box
 * change affects later GetResultValue calls on it. In Longest mode each language's value is
 * measured in pixels with that language's font and the widest is returned. The form can also list,
 * by name, Form types found in library DLLs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using QUADATO.Harness.Common.LrsSystem.LangResImpl;
using System.Collections.Generic;
using QUADATO.Harness.Common.Plugins;

namespace QUADATO.Harness.Common.LrsSystem.TestMode
{
    class TestModeInfo
    {
        public eTestMode Mode;
        public Language Language;

        /// <summary>
        /// Off-screen Graphics on a small bitmap, used only to measure text widths without a
        /// visible control.
        /// </summary>
        Graphics _MeasureGraphics;
        Font _normal;
        Font _japan;

        public TestModeInfo()
        {
            _MeasureGraphics = Graphics.FromImage(new Bitmap(20, 20));
            _normal = new Font("Tahoma", 8.25f);
            _japan = new Font("MS UI Gothic", 9);
        }

        /// <summary>
        /// Japanese text is measured in MS UI Gothic 9pt, every other language in Tahoma 8.25pt.
        /// </summary>
        private float Measure(Language lng, string str)
        {
            if (lng == Language.Japanese)
            {
                return _MeasureGraphics.MeasureString(str, _japan).Width;
            }
            else
            {
                return _MeasureGraphics.MeasureString(str, _normal).Width;
            }
        }

        /// <summary>
        /// Star mode with s empty and defaultvalue "OK" gives "OK*"; with s "Ja" it gives "Ja*".
        /// </summary>
        public string GetResultValue(string s, string defaultvalue, LRSItem lix, string ns, string property, Dictionary<Language, Dictionary<string, LRSNamespaceItem>> items)
        {
            switch (Mode)
            {
                case eTestMode.Normal:
                    return string.IsNullOrEmpty(s) ? defaultvalue : s;

                case eTestMode.Dot:
                    return ".";

                case eTestMode.Star:
                    return string.IsNullOrEmpty(s) ? (defaultvalue + "*") : (s + "*");

                case eTestMode.Longest:
                    {
                        string MaxString = "";
                        // Starting below zero lets even a zero-width value become the first
                        // candidate.
                        float MaxMeasure = -1;

                        string id = lix.ID;
                        foreach (Language l in LRS.Languages)
                        {
                            // Languages whose inner dictionary is null, or that lack this
                            // namespace or ID, are skipped; if all are skipped the result is "".
                            if (items[l] != null && items[l].ContainsKey(ns) && items[l][ns].ContainsKey(id))
                            {
                                var v = items[l][ns][id].GetValue(property);
                                v = string.IsNullOrEmpty(v) ? defaultvalue : v;

                                float m = Measure(l, v);
                                // Strict comparison keeps the earliest language in LRS.Languages
                                // order when widths tie.
                                if (m > MaxMeasure)
                                {
                                    MaxString = v;
                                    MaxMeasure = m;
                                }

                            }

                        }
                        return MaxString;

                    }


                // Any mode not handled above yields an empty string.
                default: return "";
            }
        }

        /// <summary>
        /// Same rules as the overload above, but the ID is passed directly instead of being read
        /// from an LRSItem.
        /// </summary>
        public string GetResultValue(string s, string defaultvalue, string property, string ns, string id, Dictionary<Language, Dictionary<string, LRSNamespaceItem>> items)
        {
            switch (Mode)
            {
                case eTestMode.Normal:
                    return string.IsNullOrEmpty(s) ? defaultvalue : s;

                case eTestMode.Dot:
                    return ".";

                case eTestMode.Star:
                    return string.IsNullOrEmpty(s) ? (defaultvalue + "*") : (s + "*");

                case eTestMode.Longest:
                    {
                        string MaxString = "";
                        float MaxMeasure = -1;

                        foreach (Language l in LRS.Languages)
                        {
                            if (items[l] != null && items[l].ContainsKey(ns) && items[l][ns].ContainsKey(id))
                            {
                                var v = items[l][ns][id].GetValue(property);
                                v = string.IsNullOrEmpty(v) ? defaultvalue : v;

                                float m = Measure(l, v);
                                if (m > MaxMeasure)
                                {
                                    MaxString = v;
                                    MaxMeasure = m;
                                }

                            }

                        }
                        return MaxString;

                    }


                default: return "";
            }
        }
    }
    class TestModeForm : Form
    {
        #region UI
        private ComboBox cmbMode;
        private Label lblMode;
        private Label lblLang;
        private ComboBox cmbLanguage;
        #endregion
        TestModeInfo _info;
        private RichTextBox richTextBox1;
        private Button btnShowForms;

        public TestModeForm(TestModeInfo i)
        {
            InitializeComponent();

            _info = i;

            foreach (Language l in LRS.Languages)
            {
                cmbLanguage.Items.Add(l);
            }
            foreach (eTestMode mode in Enum.GetValues(typeof(eTestMode)))
            {
                cmbMode.Items.Add(mode);
            }

            // Initial selection is set before the handlers are attached, so it does not write back
            // into _info.
            cmbLanguage.SelectedItem = i.Language;
            cmbMode.SelectedItem = _info.Mode;

            cmbLanguage.SelectedIndexChanged += new EventHandler(cmbLanguage_SelectedIndexChanged);
            cmbMode.SelectedIndexChanged += new EventHandler(cmbMode_SelectedIndexChanged);
        }

        private void cmbMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Writes straight into the shared TestModeInfo, so the new mode applies to the next
            // lookup.
            _info.Mode = (eTestMode)cmbMode.SelectedItem;
        }

        private void cmbLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            _info.Language = (Language)cmbLanguage.SelectedItem;
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestModeForm));
            this.btnShowForms = new System.Windows.Forms.Button();
            this.cmbMode = new System.Windows.Forms.ComboBox();
            this.lblMode = new System.Windows.Forms.Label();
            this.lblLang = new System.Windows.Forms.Label();
            this.cmbLanguage = new System.Windows.Forms.ComboBox();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // btnShowForms
            // 
            this.btnShowForms.Location = new System.Drawing.Point(24, 139);
            this.btnShowForms.Name = "btnShowForms";
            this.btnShowForms.Size = new System.Drawing.Size(121, 23);
            this.btnShowForms.TabIndex = 0;
            this.btnShowForms.Text = "Show Forms";
            this.btnShowForms.UseVisualStyleBackColor = true;
            this.btnShowForms.Click += new System.EventHandler(this.btnShowForms_Click);
            // 
            // cmbMode
            // 
            this.cmbMode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMode.FormattingEnabled = true;
            this.cmbMode.Location = new System.Drawing.Point(21, 32);
            this.cmbMode.Name = "cmbMode";
            this.cmbMode.Size = new System.Drawing.Size(185, 21);
            this.cmbMode.TabIndex = 1;
            // 
            // lblMode
            // 
            this.lblMode.AutoSize = true;
            this.lblMode.Location = new System.Drawing.Point(21, 13);
            this.lblMode.Name = "lblMode";
            this.lblMode.Size = new System.Drawing.Size(37, 13);
            this.lblMode.TabIndex = 2;
            this.lblMode.Text = "Mode:";
            // 
            // lblLang
            // 
            this.lblLang.AutoSize = true;
            this.lblLang.Location = new System.Drawing.Point(24, 75);
            this.lblLang.Name = "lblLang";
            this.lblLang.Size = new System.Drawing.Size(55, 13);
            this.lblLang.TabIndex = 3;
            this.lblLang.Text = "Language";
            // 
            // cmbLanguage
            // 
            this.cmbLanguage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLanguage.FormattingEnabled = true;
            this.cmbLanguage.Location = new System.Drawing.Point(21, 92);
            this.cmbLanguage.Name = "cmbLanguage";
            this.cmbLanguage.Size = new System.Drawing.Size(185, 21);
            this.cmbLanguage.TabIndex = 4;
            // 
            // richTextBox1
            // 
            this.richTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBox1.Location = new System.Drawing.Point(21, 185);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(185, 17);
            this.richTextBox1.TabIndex = 5;
            this.richTextBox1.Text = "";
            // 
            // TestModeForm
            // 
            this.ClientSize = new System.Drawing.Size(230, 214);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.cmbLanguage);
            this.Controls.Add(this.lblLang);
            this.Controls.Add(this.lblMode);
            this.Controls.Add(this.cmbMode);
            this.Controls.Add(this.btnShowForms);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TestModeForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "LRS test mode";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void btnShowForms_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            var types = DynamicLoader.GetTypesFromLibraryDirectory<System.Windows.Forms.Form>("*.dll").ToList();
            // Entries are ordered by the Name of each entry's First member, using
            // culture-sensitive string comparison.
            types.Sort((a, b) => a.First.Name.CompareTo(b.First.Name));
            var sb = new System.Text.StringBuilder();
            foreach (var c in types)
            {
                sb.AppendLine(c.First.Name);
            }
            // One name per line, replacing any earlier list.
            this.richTextBox1.Text = sb.ToString();
            this.Cursor = Cursors.Default;
        }
    }

}
