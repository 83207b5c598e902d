/*
 * Shows a probe sample in a fixed grid of labels. A header row sits above rows for field, axis
 * voltages and noise, each with total, X, Y, Z and unit columns. SetSample fills the field row for
 * any sample and the two voltage rows only for a ProbeCalibData. Rows without data are blanked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Physics;

namespace ProbeSpecs
{
    /// <summary>
    /// Shows one probe sample: the field per axis and, for a calibration sample, the axis
    /// voltages and noise. An empty sample clears the readouts.
    /// </summary>
    public class ProbeSampleViewControl : UserControl
    {
        private static readonly string[] ROWS = { "Field", "Voltage", "Noise" };
        private static readonly string[] COLUMNS = { "", "Total", "X", "Y", "Z", "Unit" };
        /// <summary>
        /// Indexed [row, column]. The row names and the header are not stored, so column 0 stays
        /// null and SetRow starts at column 1.
        /// </summary>
        private readonly Label[,] _cells = new Label[ROWS.Length, COLUMNS.Length];

        public ProbeSampleViewControl()
        {
            for (int c = 0; c < COLUMNS.Length; c++)
                AddLabel(COLUMNS[c], c, 0);
            for (int r = 0; r < ROWS.Length; r++)
            {
                AddLabel(ROWS[r], 0, r + 1);
                for (int c = 1; c < COLUMNS.Length; c++)
                    _cells[r, c] = AddLabel(string.Empty, c, r + 1);
            }
        }

        private Label AddLabel(string text, int column, int row)
        {
            Label l = new Label();
            l.AutoSize = false;
            l.Text = text;
            // The grid pitch is 72 by 24 px. For example, column 2 of row 1 sits at (148, 30).
            l.Location = new Point(4 + column * 72, 6 + row * 24);
            l.Size = new Size(70, 20);
            l.TextAlign = column == 0 ? ContentAlignment.MiddleLeft : ContentAlignment.MiddleRight;
            Controls.Add(l);
            return l;
        }

        /// <summary>
        /// Shows the sample; may be called from any thread.
        /// </summary>
        public void SetSample(ProbeSample sample)
        {
            if (InvokeRequired)
            {
                if (IsHandleCreated)
                    BeginInvoke(new Action<ProbeSample>(SetSample), sample);
                return;
            }
            FieldValue f = sample == null ? null : sample.field;
            SetRow(0, f == null ? null : new string[] { Num(f.total), Num(f.x), Num(f.y), Num(f.z), FieldUnits.GetUnitString(f.unit) });

            ProbeCalibData calib = sample as ProbeCalibData;
            // The voltage and noise rows are also blanked when the sample has no field, even if it
            // carries voltages.
            SetRow(1, calib == null || f == null ? null : Volts(calib.voltages_field));
            SetRow(2, calib == null || f == null ? null : Volts(calib.noise));
        }

        private static string Num(double v)
        {
            return v.ToString("0.0000");
        }

        private static string[] Volts(ProbeVoltages v)
        {
            // The Total column stays empty for voltages. Entry c - 1 of the array fills column c.
            return v == null ? null : new string[] { string.Empty, Num(v.x.value), Num(v.y.value), Num(v.z.value), v.unit.ToString() };
        }

        private void SetRow(int row, string[] values)
        {
            for (int c = 1; c < COLUMNS.Length; c++)
                _cells[row, c].Text = values == null ? string.Empty : values[c - 1];
        }
    }
}
