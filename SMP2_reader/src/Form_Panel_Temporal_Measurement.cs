/*
 * Lays out six caption-and-box rows in code and exposes each box as a string property. Callers
 * fill the values through the setters, relabel captions with setSamplingMode and isFastRMS, and
 * blank everything with Clear. The relabelling methods change only label text, never the values.
 */
using System.Drawing;
using System.Windows.Forms;
using ProbeSpecs;
using Utils;

namespace SMP2_reader {
    /// <summary>
    /// Read-only panel for the results of one time-domain measurement (sibling of
    /// Form_Panel_FFT_Measurement). Each value is written through GuiUtils, and an empty filter
    /// hides its row. In spatial-average mode the average rows read "Spatial average" and
    /// "Time per point"; in fast-RMS mode the maximum reads "Max fast RMS".
    /// </summary>
    public class Form_Panel_Temporal_Measurement : UserControl {

        #region properties

        /// <summary>
        /// Getters read the box text directly while setters go through GuiUtils.SetText; the other
        /// value properties follow the same pattern.
        /// </summary>
        public string minValue {
            get { return textBoxMin.Text; }
            set { GuiUtils.SetText(textBoxMin, value); }
        }

        public string maxValue {
            get { return textBoxMax.Text; }
            set { GuiUtils.SetText(textBoxMax, value); }
        }

        public string lastAvgValue {
            get { return textBoxLastAvg.Text; }
            set { GuiUtils.SetText(textBoxLastAvg, value); }
        }

        public string avgTypeValue {
            get { return textBoxAvgType.Text; }
            set { GuiUtils.SetText(textBoxAvgType, value); }
        }

        public string avgIntervalValue {
            get { return textBoxAvgInterval.Text; }
            set { GuiUtils.SetText(textBoxAvgInterval, value); }
        }

        public string filterValue {
            get { return textBoxFilter.Text; }
            set {
                GuiUtils.SetText(textBoxFilter, value);
                // The test reads back through the getter, so it checks the box's text after
                // SetText rather than the incoming value.
                if (filterValue == "") {
                    GuiUtils.HideControl(textBoxFilter);
                    GuiUtils.HideControl(labelFilter);
                } else {
                    // Both controls are shown again so a row hidden by an earlier empty filter
                    // reappears once a filter is set.
                    GuiUtils.ShowControl(textBoxFilter);
                    GuiUtils.ShowControl(labelFilter);
                }
            }
        }

        #endregion

        #region variables

        /// <summary>
        /// Each field is assigned once, through AddRow's out parameters in the constructor.
        /// </summary>
        private TextBox textBoxMin, textBoxMax, textBoxLastAvg, textBoxAvgType, textBoxAvgInterval, textBoxFilter;
        private Label labelMin, labelMax, labelLastAvg, labelAvgType, labelAvgInterval, labelFilter;

        #endregion

        public Form_Panel_Temporal_Measurement() {
            // Layout is suspended while twelve controls are added; ResumeLayout(false) skips an
            // immediate layout pass.
            SuspendLayout();
            AddRow(0, Properties.Resources.Minimum + ":", out labelMin, out textBoxMin);
            AddRow(1, Properties.Resources.Maximum + ":", out labelMax, out textBoxMax);
            AddRow(2, Properties.Resources.Last_average + ":", out labelLastAvg, out textBoxLastAvg);
            AddRow(3, Properties.Resources.Average_type + ":", out labelAvgType, out textBoxAvgType);
            AddRow(4, Properties.Resources.Average_interval + ":", out labelAvgInterval, out textBoxAvgInterval);
            // Filter_colon already carries its colon, so no ':' is appended, unlike the other
            // rows.
            AddRow(5, Properties.Resources.Filter_colon, out labelFilter, out textBoxFilter);
            Name = "Form_Panel_Temporal_Measurement";
            Size = new Size(414, 160);
            ResumeLayout(false);
        }

        /// <summary>
        /// Row r puts its label at y = 6 + 25r and its box at y = 3 + 25r, so the caption sits 3 px
        /// lower to line up with the box text; row 5 ends at 128 + 20 = 148, inside the 160 px
        /// height.
        /// </summary>
        private void AddRow(int row, string caption, out Label label, out TextBox box) {
            label = new Label { AutoSize = true, Location = new Point(3, 6 + 25 * row), Text = caption };
            box = new TextBox { BackColor = Color.White, ReadOnly = true, Location = new Point(160, 3 + 25 * row), Size = new Size(240, 20) };
            Controls.Add(label);
            Controls.Add(box);
        }

        /// <summary>
        /// Spatial averages relabel the average rows: the interval is the time per point and the
        /// last average is the spatial average. Any other mode restores the temporal captions.
        /// </summary>
        public void setSamplingMode(Probes.SamplingMode mode) {
            // Only the value Spatial counts, which also covers its aliases SPATIAL,
            // Spatial_Average and SPATIAL_AVG; Spot_Measure, Points and Peaks restore the temporal
            // captions.
            bool spatial = mode == Probes.SamplingMode.Spatial;
            GuiUtils.SetText(labelLastAvg, (spatial ? Properties.Resources.Spatial_average : Properties.Resources.Last_average) + ":");
            GuiUtils.SetText(labelAvgInterval, (spatial ? Properties.Resources.Time_per_point : Properties.Resources.Average_interval) + ":");
        }

        public void isFastRMS(bool fastRMS) {
            GuiUtils.SetText(labelMax, (fastRMS ? Properties.Resources.Max_fast_RMS : Properties.Resources.Maximum) + ":");
        }

        internal void Clear() {
            minValue = string.Empty;
            maxValue = string.Empty;
            lastAvgValue = string.Empty;
            avgTypeValue = string.Empty;
            avgIntervalValue = string.Empty;
            // Emptying the filter also hides its row, so a cleared panel shows five rows until a
            // non-empty filter is set.
            filterValue = string.Empty;
        }
    }
}
