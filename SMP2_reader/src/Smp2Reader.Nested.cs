/*
 * A modal dialog nested in Smp2Reader that shows the shared application settings in controls and
 * writes them back when OK is clicked. The constructor lays out three group boxes at fixed pixel
 * positions and then calls LoadValues to fill them. buttonOk_Click reads the controls back in the
 * same shape, sets each setting and calls Save. The FFT export limit lines are read and stored
 * through a SettingsExportLimitLines instance, not directly through settings. Its available list
 * is matched to the checked list box by position in both directions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ProbeSpecs;
using AppSettings = SMP2_reader.Properties.Settings;

namespace SMP2_reader
{
    public partial class Smp2Reader
    {
        /// <summary>Invoked on the UI thread to switch the wait cursor on or off.</summary>
        delegate void WaitCursorDlgt(bool wait);

        /// <summary>
        /// Tools > Settings: edits the user settings that nothing else writes (language, data
        /// folder, GPS format, map zoom, Excel export options, FFT limit lines, control-center
        /// server) and saves them on OK. Language and data folder are read at start-up, so a
        /// change of either offers a restart.
        /// </summary>
        class Settings : Form
        {
            /// <summary>
            /// Each pair is the stored culture value and then its display text. Positions here
            /// equal positions in the language combo box. buttonOk_Click relies on that, so entries
            /// must not be reordered without keeping both in step.
            /// </summary>
            private static readonly string[][] LANGUAGES =
            {
                new[] { "", "System default" }, new[] { "en-US", "English (US)" }, new[] { "en-GB", "English (UK)" },
                new[] { "es-ES", "Español" }, new[] { "fr-FR", "Français" },
            };

            /// <summary>
            /// Supplies the list of available limit lines and which of them are exported. The order
            /// of its available list fixes the order of rows in checkedListBoxLimitLines.
            /// </summary>
            private readonly SettingsExportLimitLines _limit_lines = new SettingsExportLimitLines();
            private readonly ComboBox comboBoxLanguage = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            private readonly TextBox textBoxLocalPath = new TextBox();
            private readonly ComboBox comboBoxGpsFormat = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            /// <summary>
            /// LoadValues clamps the stored zoom into this 1 to 21 range before assigning it.
            /// </summary>
            private readonly NumericUpDown numericMapZoom = new NumericUpDown { Minimum = 1, Maximum = 21 };
            private readonly CheckBox checkBoxOneExcel = new CheckBox { Text = "Export several measurements to one Excel file" };
            private readonly CheckBox checkBoxWithTemplate = new CheckBox { Text = "Lay out the export with the report template" };
            private readonly TextBox textBoxTemplatePath = new TextBox();
            private readonly CheckBox checkBoxGraph = new CheckBox { Text = "Insert a chart" };
            private readonly CheckBox checkBoxMap = new CheckBox { Text = "Insert a map of the position" };
            private readonly CheckBox checkBoxSnapshots = new CheckBox { Text = "Insert the measurement's screenshots" };
            private readonly CheckBox checkBoxLimitLines = new CheckBox { Text = "Show FFT limit lines (live view and exports)" };
            private readonly CheckedListBox checkedListBoxLimitLines = new CheckedListBox { CheckOnClick = true };
            private readonly TextBox textBoxServer = new TextBox();
            private readonly TextBox textBoxUser = new TextBox();
            private readonly TextBox textBoxPassword = new TextBox { UseSystemPasswordChar = true };

            /// <summary>
            /// Only the OK click writes anything. Cancel, Esc or closing the window leave every
            /// setting as it was.
            /// </summary>
            public Settings()
            {
                Text = "Settings";
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MaximizeBox = false;
                MinimizeBox = false;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.CenterParent;
                ClientSize = new Size(520, 590);

                var general = new GroupBox { Text = "General", Location = new Point(10, 8), Size = new Size(500, 130) };
                // Default rows sit 26 pixels apart from y = 22, so rows 0 to 3 land at 22, 48, 74
                // and 100.
                Row(general, 0, "Language:", comboBoxLanguage, 200);
                Row(general, 1, "Data folder:", textBoxLocalPath, 280, Browse(textBoxLocalPath, true));
                Row(general, 2, "GPS format:", comboBoxGpsFormat, 200);
                Row(general, 3, "Map zoom:", numericMapZoom, 60);

                var export = new GroupBox { Text = "Excel export", Location = new Point(10, 144), Size = new Size(500, 290) };
                Check(export, checkBoxOneExcel, 20);
                Check(export, checkBoxWithTemplate, 44);
                // The explicit y of 70 overrides the row index. This places the template row
                // between the check boxes at 44 and 100.
                Row(export, 2, "Template file:", textBoxTemplatePath, 280, Browse(textBoxTemplatePath, false), 70);
                Check(export, checkBoxGraph, 100);
                Check(export, checkBoxMap, 124);
                Check(export, checkBoxSnapshots, 148);
                Check(export, checkBoxLimitLines, 172);
                export.Controls.Add(new Label { AutoSize = true, Location = new Point(10, 200), Text = "Limit lines in FFT exports:" });
                checkedListBoxLimitLines.Location = new Point(160, 198);
                checkedListBoxLimitLines.Size = new Size(320, 80);
                export.Controls.Add(checkedListBoxLimitLines);

                var server = new GroupBox { Text = "Control center", Location = new Point(10, 440), Size = new Size(500, 105) };
                Row(server, 0, "Server:", textBoxServer, 320);
                Row(server, 1, "User:", textBoxUser, 200);
                Row(server, 2, "Password:", textBoxPassword, 200);

                var buttonOk = new Button { Text = "OK", Location = new Point(354, 555), Size = new Size(75, 25), DialogResult = DialogResult.OK };
                var buttonCancel = new Button { Text = "Cancel", Location = new Point(435, 555), Size = new Size(75, 25), DialogResult = DialogResult.Cancel };
                // The handler saves the settings, and the button's DialogResult then closes the
                // dialog with OK.
                buttonOk.Click += buttonOk_Click;
                Controls.AddRange(new Control[] { general, export, server, buttonOk, buttonCancel });
                AcceptButton = buttonOk;
                CancelButton = buttonCancel;

                LoadValues();
            }

            /// <summary>
            /// Lays out a caption at x = 10, the control at x = 110 with the given width, and an
            /// optional button 6 pixels to its right. When y is omitted it comes from the row: row
            /// 2 gives 22 + 26 × 2 = 74. The label is moved down 3 pixels and the button up 1 pixel
            /// to line up with the control.
            /// </summary>
            private static void Row(GroupBox box, int row, string caption, Control control, int width, Button button = null, int y = -1)
            {
                if (y < 0)
                {
                    y = 22 + 26 * row;
                }
                box.Controls.Add(new Label { AutoSize = true, Location = new Point(10, y + 3), Text = caption });
                control.Location = new Point(110, y);
                control.Width = width;
                box.Controls.Add(control);
                if (button != null)
                {
                    button.Location = new Point(110 + width + 6, y - 1);
                    box.Controls.Add(button);
                }
            }

            private static void Check(GroupBox box, CheckBox check, int y)
            {
                check.AutoSize = true;
                check.Location = new Point(10, y);
                box.Controls.Add(check);
            }

            /// <summary>
            /// Returns a small "..." button that opens a folder picker or an .xlsx file picker. The
            /// picker starts from the text box's current text and, owned by this dialog, writes the
            /// choice back only when the user confirms.
            /// </summary>
            private Button Browse(TextBox target, bool folder)
            {
                var button = new Button { Text = "...", Size = new Size(30, 22) };
                button.Click += (s, e) =>
                {
                    if (folder)
                    {
                        using (var dialog = new FolderBrowserDialog { SelectedPath = target.Text })
                        {
                            if (dialog.ShowDialog(this) == DialogResult.OK)
                            {
                                target.Text = dialog.SelectedPath;
                            }
                        }
                    }
                    else
                    {
                        using (var dialog = new OpenFileDialog { FileName = target.Text, Filter = "Excel template (*.xlsx)|*.xlsx" })
                        {
                            if (dialog.ShowDialog(this) == DialogResult.OK)
                            {
                                target.Text = dialog.FileName;
                            }
                        }
                    }
                };
                return button;
            }

            private void LoadValues()
            {
                AppSettings s = AppSettings.Default;

                comboBoxLanguage.Items.AddRange(LANGUAGES.Select(l => l[1]).ToArray());
                // FindIndex compares exact culture strings and returns -1 when the stored culture
                // is not in LANGUAGES.
                int language = Array.FindIndex(LANGUAGES, l => l[0] == s.languageCulture);
                if (language < 0)
                {
                    // A culture set elsewhere stays selectable as it is.
                    language = comboBoxLanguage.Items.Add(s.languageCulture);
                }
                comboBoxLanguage.SelectedIndex = language;

                textBoxLocalPath.Text = s.localPath;
                comboBoxGpsFormat.Items.AddRange(new object[] { "Degrees and minutes", "Decimal degrees" });
                // Any stored value other than "1" selects the first entry. Saving with OK then
                // writes "0", so unknown values are replaced.
                comboBoxGpsFormat.SelectedIndex = s.GPS_format == "1" ? 1 : 0;
                // NumericUpDown rejects a Value outside Minimum and Maximum, so the stored zoom is
                // clamped first: 25 becomes 21 and 0 becomes 1.
                numericMapZoom.Value = Math.Max(numericMapZoom.Minimum, Math.Min(numericMapZoom.Maximum, s.googleMapsZoom));

                checkBoxOneExcel.Checked = s.ExportInOneExcel;
                checkBoxWithTemplate.Checked = s.ExportWithTemplate;
                textBoxTemplatePath.Text = s.ExportTemplatePath;
                checkBoxGraph.Checked = s.exportGraphInExcel;
                checkBoxMap.Checked = s.exportMapInExcel;
                checkBoxSnapshots.Checked = s.exportSnapshotsInExcel;
                checkBoxLimitLines.Checked = s.FFT_limit_lines_enabled;
                // Rows are added in the order of the available list, each checked according to
                // IsToBeExported. buttonOk_Click reads them back by the same index.
                foreach (Tuple<String, Limit.Id> limit in _limit_lines.available)
                {
                    checkedListBoxLimitLines.Items.Add(limit.Item1, _limit_lines.IsToBeExported(limit.Item2));
                }

                textBoxServer.Text = s.Control_server_path;
                textBoxUser.Text = s.Control_server_user;
                textBoxPassword.Text = s.Control_server_password;
            }

            private void buttonOk_Click(object sender, EventArgs e)
            {
                AppSettings s = AppSettings.Default;
                // An index past the end of LANGUAGES can only be the extra entry added for an
                // unlisted culture, so that culture is kept. For example, a stored "de-DE" is
                // appended at index 5 while LANGUAGES.Length is 5, so "de-DE" stays.
                string language = comboBoxLanguage.SelectedIndex < LANGUAGES.Length ? LANGUAGES[comboBoxLanguage.SelectedIndex][0] : s.languageCulture;
                // The comparison has to happen before the assignments below. Afterwards the old
                // and new values would always be equal and no restart would be offered.
                bool restart = language != s.languageCulture || textBoxLocalPath.Text != s.localPath;

                s.languageCulture = language;
                s.localPath = textBoxLocalPath.Text;
                s.GPS_format = comboBoxGpsFormat.SelectedIndex == 1 ? "1" : "0";
                s.googleMapsZoom = (int)numericMapZoom.Value;

                s.ExportInOneExcel = checkBoxOneExcel.Checked;
                s.ExportWithTemplate = checkBoxWithTemplate.Checked;
                s.ExportTemplatePath = textBoxTemplatePath.Text;
                s.exportGraphInExcel = checkBoxGraph.Checked;
                s.exportMapInExcel = checkBoxMap.Checked;
                s.exportSnapshotsInExcel = checkBoxSnapshots.Checked;
                s.FFT_limit_lines_enabled = checkBoxLimitLines.Checked;
                var limits = new List<Limit.Id>();
                // This relies on the list box holding exactly available.Count rows in the order
                // LoadValues added them. Row i is therefore the limit at available[i].
                for (int i = 0; i < _limit_lines.available.Count; i++)
                {
                    if (checkedListBoxLimitLines.GetItemChecked(i))
                    {
                        limits.Add(_limit_lines.available[i].Item2);
                    }
                }
                // Passes the checked limit ids in list order. When no row is checked, the list
                // passed is empty.
                _limit_lines.SaveLimitsToExport(limits);

                s.Control_server_path = textBoxServer.Text;
                s.Control_server_user = textBoxUser.Text;
                s.Control_server_password = textBoxPassword.Text;
                // Persists the user-scoped values for the next start. Without this call, the
                // changes above would last only in memory for this run.
                s.Save();

                // The caller detaches its close confirmation while this dialog is open, so a
                // restart from here closes the program without asking.
                if (restart && MessageBox.Show(this, "The language and the data folder change when the program starts again. Restart now?",
                        Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Runs after Save, so the new instance starts with the language and data
                    // folder just written.
                    Application.Restart();
                }
            }
        }
    }
}
