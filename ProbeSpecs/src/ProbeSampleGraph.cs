/*
 * Plots the total field of incoming calibration samples as a line chart, scaled between the
 * current minimum and maximum. AddSample and Clear change the shared value list under a lock and
 * then request a repaint on the UI thread. OnPaint copies the list under the same lock and draws
 * from that copy, so callers on other threads do not change the values during drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ProbeSpecs
{
    /// <summary>
    /// Running chart of the total field of the samples added, oldest on the left. Keeps the last
    /// MAX_POINTS samples.
    /// </summary>
    public class ProbeSampleGraph : UserControl
    {
        private const int MAX_POINTS = 500;
        private const int MARGIN = 40;
        private readonly List<double> _values = new List<double>();
        private readonly object _lock = new object();

        public ProbeSampleGraph()
        {
            DoubleBuffered = true;
            BackColor = Color.White;
            ResizeRedraw = true;
        }

        /// <summary>Appends the sample's total field; may be called from any thread.</summary>
        public void AddSample(ProbeCalibData sample)
        {
            if (sample == null || sample.field == null)
                return;
            lock (_lock)
            {
                _values.Add(sample.field.total);
                // Once the list holds 500 values, each new value drops the oldest one.
                if (_values.Count > MAX_POINTS)
                    _values.RemoveAt(0);
            }
            Redraw();
        }

        public void Clear()
        {
            lock (_lock)
            {
                _values.Clear();
            }
            Redraw();
        }

        private void Redraw()
        {
            if (InvokeRequired)
            {
                // Without a handle the repaint request is dropped, because BeginInvoke would
                // throw.
                if (IsHandleCreated)
                    BeginInvoke(new Action(Invalidate));
            }
            else
            {
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            double[] values;
            lock (_lock)
            {
                values = _values.ToArray();
            }
            // The plot area leaves MARGIN on the left for the min/max labels, 10 px at the top and
            // right, and 20 px at the bottom. Math.Max keeps the area at least 1 px wide and tall
            // when the control is very small.
            Rectangle area = new Rectangle(MARGIN, 10, Math.Max(1, ClientSize.Width - MARGIN - 10), Math.Max(1, ClientSize.Height - 30));
            e.Graphics.DrawRectangle(Pens.Gray, area);
            if (values.Length == 0)
                return;

            double min = values[0], max = values[0];
            foreach (double v in values)
            {
                min = Math.Min(min, v);
                max = Math.Max(max, v);
            }
            // A flat series would divide by zero below. Widening the range fixes this: if every
            // value is 5, the range becomes 4 to 6 and the line sits at mid height.
            if (max - min < 1e-12)
            {
                max += 1;
                min -= 1;
            }
            e.Graphics.DrawString(max.ToString("G4"), Font, Brushes.Black, 2, area.Top);
            e.Graphics.DrawString(min.ToString("G4"), Font, Brushes.Black, 2, area.Bottom - Font.Height);

            PointF[] points = new PointF[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                // Points are spread evenly across the width. For example, 3 values on a width of
                // 200 land at Left + 0, 100 and 200. A single value sits at the left edge.
                float x = area.Left + (values.Length == 1 ? 0 : (float)i * area.Width / (values.Length - 1));
                float y = area.Bottom - (float)((values[i] - min) / (max - min) * area.Height);
                points[i] = new PointF(x, y);
            }
            // DrawLines needs at least two points, so a single value is drawn as a dot.
            if (points.Length > 1)
                e.Graphics.DrawLines(Pens.RoyalBlue, points);
            else
                e.Graphics.FillEllipse(Brushes.RoyalBlue, points[0].X - 2, points[0].Y - 2, 4, 4);
        }
    }
}
