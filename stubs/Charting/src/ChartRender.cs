// Stands in for System.Windows.Forms.DataVisualization.Charting.Chart: scales, layout, drawing,
// hit testing and the user's zoom selection.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public partial class Chart
    {
        static readonly Color[] Palette =
        {
            Color.FromArgb(65, 140, 240), Color.FromArgb(252, 180, 65), Color.FromArgb(224, 64, 10),
            Color.FromArgb(5, 100, 146), Color.FromArgb(191, 191, 191), Color.FromArgb(26, 59, 105),
            Color.FromArgb(255, 227, 130), Color.FromArgb(18, 156, 221), Color.FromArgb(202, 107, 75)
        };
        const float Tol = 3.5f;
        ChartArea selecting;

        Color ColorOf(Series s) { return s.Color.IsEmpty ? Palette[Math.Max(0, Series.IndexOf(s)) % Palette.Length] : s.Color; }

        ChartArea AreaOf(Series s)
        {
            foreach (var a in ChartAreas) if (a.Name == s.ChartArea) return a;
            return ChartAreas.Count > 0 ? ChartAreas[0] : null;
        }

        List<Series> SeriesIn(ChartArea a)
        {
            var list = new List<Series>();
            foreach (var s in Series) if (s.Enabled && AreaOf(s) == a) list.Add(s);
            return list;
        }

        bool IsPie(ChartArea a) { foreach (var s in SeriesIn(a)) if (s.ChartType == SeriesChartType.Pie) return true; return false; }

        bool Dates(ChartArea a)
        {
            if (a.AxisX.IntervalType == DateTimeIntervalType.Number) return false;
            foreach (var s in SeriesIn(a)) if (s.XValueType == ChartValueType.DateTime) return true;
            return false;
        }

        // String X values (and IsXValueIndexed) place the points at 1, 2, 3, ...
        static double X(Series s, int i) { return s.IsXValueIndexed || s.Points[i].AxisLabel != "" ? i + 1 : s.Points[i].XValue; }
        static double Y(DataPoint p) { return p.YValues.Length > 0 ? p.YValues[0] : double.NaN; }
        static bool Usable(ChartAxis ax, double v) { return !double.IsNaN(v) && !double.IsInfinity(v) && (!ax.IsLogarithmic || v > 0); }

        // A round interval (1, 2 or 5 times a power of ten, or a calendar step in days for dates)
        // giving about `count` intervals over the span.
        static double Nice(double span, bool dates, int count)
        {
            double raw = span / Math.Max(2, count);
            if (dates)
            {
                double[] steps = { 1, 2, 5, 10, 15, 30, 60, 120, 300, 600, 900, 1800, 3600, 7200, 10800, 21600, 43200, 86400, 172800, 604800, 1209600, 2592000, 7862400, 31536000 };
                foreach (var st in steps) if (st / 86400 >= raw) return st / 86400;
                return Math.Ceiling(raw / 365) * 365;
            }
            double mag = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double r = raw / mag;
            return (r <= 1 ? 1 : r <= 2 ? 2 : r <= 5 ? 5 : 10) * mag;
        }

        int TickCount(ChartAxis ax, bool dates) { return ax.IsX ? Width / (dates ? 120 : 90) : Height / 50; }

        // Automatic limits from the points of the area's series; set limits stay as set.
        internal void ComputeScales(ChartArea a)
        {
            double x0 = double.MaxValue, x1 = double.MinValue, y0 = double.MaxValue, y1 = double.MinValue, gap = double.MaxValue;
            bool column = false;
            foreach (var s in SeriesIn(a))
            {
                if (s.ChartType == SeriesChartType.Pie) continue;
                column |= s.ChartType == SeriesChartType.Column;
                for (int i = 0; i < s.Points.Count; i++)
                {
                    double x = X(s, i), y = Y(s.Points[i]);
                    if (!Usable(a.AxisX, x)) continue;
                    x0 = Math.Min(x0, x); x1 = Math.Max(x1, x);
                    if (Usable(a.AxisY, y)) { y0 = Math.Min(y0, y); y1 = Math.Max(y1, y); }
                    if (i > 0 && X(s, i - 1) != x) gap = Math.Min(gap, Math.Abs(x - X(s, i - 1)));
                }
            }
            if (column && x0 <= x1) { double m = gap == double.MaxValue ? 0.5 : gap / 2; x0 -= m; x1 += m; }
            bool dates = Dates(a);
            Scale(a.AxisX, x0, x1, false, dates);
            Scale(a.AxisY, y0, y1, a.AxisY.IsStartedFromZero, false);
        }

        void Scale(ChartAxis ax, double lo, double hi, bool fromZero, bool dates)
        {
            ax.AutoMin = ax.AutoMax = double.NaN;
            if (ax.IsLogarithmic)
            {
                if (ax.SetMinimum > 0) lo = ax.SetMinimum;
                if (ax.SetMaximum > 0) hi = ax.SetMaximum;
                if (lo > hi) return;
                double e0 = Math.Floor(Math.Log10(lo)), e1 = Math.Ceiling(Math.Log10(hi));
                ax.AutoMin = Math.Pow(10, e0);
                ax.AutoMax = Math.Pow(10, e1 > e0 ? e1 : e0 + 1);
                return;
            }
            if (!double.IsNaN(ax.SetMinimum)) lo = ax.SetMinimum;
            if (!double.IsNaN(ax.SetMaximum)) hi = ax.SetMaximum;
            if (lo == double.MaxValue || hi == double.MinValue) return;
            if (fromZero) { if (lo > 0 && double.IsNaN(ax.SetMinimum)) lo = 0; if (hi < 0 && double.IsNaN(ax.SetMaximum)) hi = 0; }
            if (hi <= lo)
            {
                double d = lo != 0 ? Math.Abs(lo) * 0.1 : 1;
                if (double.IsNaN(ax.SetMinimum)) lo -= d;
                if (double.IsNaN(ax.SetMaximum) || hi <= lo) hi = lo + 2 * d;
            }
            double iv = Nice(hi - lo, dates, TickCount(ax, dates));
            ax.AutoMin = Math.Floor(lo / iv + 1e-9) * iv;
            ax.AutoMax = Math.Ceiling(hi / iv - 1e-9) * iv;
        }

        List<double> Ticks(ChartAxis ax, bool dates)
        {
            var list = new List<double>();
            double lo = ax.ViewMin, hi = ax.ViewMax;
            if (!(hi > lo)) return list;
            if (ax.IsLogarithmic)
            {
                if (lo <= 0) return list;
                for (double e = Math.Ceiling(Math.Log10(lo) - 1e-9); e <= Math.Log10(hi) + 1e-9; e++) list.Add(Math.Pow(10, e));
                return list;
            }
            double iv = ax.Interval > 0 && !dates ? ax.Interval : Nice(hi - lo, dates, TickCount(ax, dates));
            if ((hi - lo) / iv > 500) iv = Nice(hi - lo, dates, TickCount(ax, dates));
            for (double k = Math.Ceiling(lo / iv - 1e-9); k * iv <= hi + iv * 1e-9; k++) list.Add(k * iv);
            return list;
        }

        // Places titles, legends and areas, then each area's plot rectangle and axis pixels.
        void Layout(Graphics g)
        {
            var size = new SizeF(Width, Height);
            var rest = new RectangleF(2, 2, Width - 4, Height - 4);
            foreach (var t in Titles)
            {
                if (!t.Position.Auto) continue;
                float h = g.MeasureString(t.Text, Font, (int)rest.Width).Height + 2;
                rest.Y += h; rest.Height -= h;
            }
            foreach (var l in Legends)
            {
                FillLegend(l, g);
                if (l.Items.Count == 0) { l.Rect = RectangleF.Empty; continue; }
                if (!l.Position.Auto) { l.Rect = l.Position.ToPixels(size); PlaceItems(l, g); continue; }
                if (l.Docking == Docking.Top || l.LegendStyle == LegendStyle.Row)
                {
                    l.Rect = new RectangleF(rest.X, rest.Y, rest.Width, Height * l.MaximumAutoSize / 100);
                    float h = Math.Max(Math.Min(PlaceItems(l, g), l.Rect.Height), Font.Height + 4);
                    l.Rect.Height = h;
                    rest.Y += h; rest.Height -= h;
                }
                else
                {
                    float w = 0;
                    foreach (var it in l.Items) w = Math.Max(w, it.Rect.Width);
                    w = Math.Min(w + 8, Width * l.MaximumAutoSize / 100);
                    l.Rect = new RectangleF(rest.Right - w, rest.Y, w, rest.Height);
                    rest.Width -= w;
                    PlaceItems(l, g);
                }
            }
            int auto = 0, n = 0;
            foreach (var a in ChartAreas) if (a.Position.Auto) auto++;
            foreach (var a in ChartAreas)
            {
                RectangleF r = a.Position.Auto ? new RectangleF(rest.X, rest.Y + rest.Height * n++ / auto, rest.Width, rest.Height / auto) : a.Position.ToPixels(size);
                if (IsPie(a))
                {
                    float d = Math.Max(1, Math.Min(r.Width, r.Height) * 0.9f);
                    a.PlotRect = new RectangleF(r.X + (r.Width - d) / 2, r.Y + (r.Height - d) / 2, d, d);
                }
                else LayoutAxes(g, a, r);
            }
        }

        void LayoutAxes(Graphics g, ChartArea a, RectangleF r)
        {
            ComputeScales(a);
            bool dates = Dates(a);
            float labW = 0, labH = Font.Height, titW = 0, titH = 0;
            foreach (var v in Ticks(a.AxisY, false)) labW = Math.Max(labW, g.MeasureString(a.AxisY.Label(v, false), Font).Width);
            float half = 14;
            foreach (var v in Ticks(a.AxisX, dates))
            {
                var sz = g.MeasureString(a.AxisX.Label(v, dates), Font);
                labH = Math.Max(labH, sz.Height); half = Math.Max(half, sz.Width / 2 + 2);
            }
            if (a.AxisY.Title != "") titW = g.MeasureString(a.AxisY.Title, Font).Height;
            if (a.AxisX.Title != "") titH = g.MeasureString(a.AxisX.Title, Font).Height;
            a.TitleX = r.X + titW / 2;
            float left = r.X + titW + labW + 6, top = r.Y + Font.Height / 2 + 2;
            a.PlotRect = new RectangleF(left, top, Math.Max(1, r.Right - half - left), Math.Max(1, r.Bottom - labH - titH - 6 - top));
            a.AxisX.PixMin = a.PlotRect.Left; a.AxisX.PixMax = a.PlotRect.Right;
            a.AxisY.PixMin = a.PlotRect.Bottom; a.AxisY.PixMax = a.PlotRect.Top;
        }

        void FillLegend(Legend l, Graphics g)
        {
            l.Items.Clear();
            bool first = Legends.IndexOf(l) == 0;
            foreach (var s in Series)
            {
                if (!s.Enabled || !s.IsVisibleInLegend) continue;
                bool known = false;
                foreach (var o in Legends) known |= o.Name == s.Legend;
                if (s.Legend != l.Name && (known || !first)) continue;
                if (s.ChartType == SeriesChartType.Pie)
                    for (int i = 0; i < s.Points.Count; i++)
                        l.Items.Add(new LegendItem(s.Name, s.Points[i].AxisLabel, PointColor(s, i)));
                else l.Items.Add(new LegendItem(s.Name, s.LegendText != "" ? s.LegendText : s.Name, ColorOf(s)));
            }
            foreach (var it in l.Items) it.Rect.Size = new SizeF(36 + g.MeasureString(it.Text, Font).Width, Font.Height + 2);
        }

        // Flows the items in the legend rectangle (rows, or one column for a table docked right);
        // returns the height used.
        float PlaceItems(Legend l, Graphics g)
        {
            var r = l.Rect;
            bool column = l.Docking == Docking.Right && l.LegendStyle != LegendStyle.Row;
            float shift = l.Alignment == StringAlignment.Center ? 0.5f : l.Alignment == StringAlignment.Far ? 1 : 0;
            if (column)
            {
                float y = r.Y + (r.Height - l.Items.Count * (Font.Height + 2)) * shift;
                foreach (var it in l.Items) { it.Rect.Location = new PointF(r.X + 4, Math.Max(r.Y, y)); y += it.Rect.Height; }
                return r.Height;
            }
            var row = new List<LegendItem>();
            float x = 0, top = r.Y + 2;
            Action flush = () =>
            {
                float off = r.X + (r.Width - x) * shift;
                foreach (var it in row) { it.Rect.Location = new PointF(off, top); off += it.Rect.Width; }
                row.Clear(); x = 0; top += Font.Height + 2;
            };
            foreach (var it in l.Items)
            {
                if (x > 0 && x + it.Rect.Width > r.Width) flush();
                row.Add(it); x += it.Rect.Width;
            }
            flush();
            return top - r.Y + 2;
        }

        Color PointColor(Series s, int i)
        {
            if (!s.Points[i].Color.IsEmpty) return s.Points[i].Color;
            return s.ChartType == SeriesChartType.Pie ? Palette[i % Palette.Length] : ColorOf(s);
        }

        static float C(double v) { return (float)Math.Max(-1e5, Math.Min(1e5, double.IsNaN(v) ? -1e5 : v)); }
        PointF Pix(ChartArea a, Series s, int i) { return new PointF(C(a.AxisX.ValueToPixelPosition(X(s, i))), C(a.AxisY.ValueToPixelPosition(Y(s.Points[i])))); }
        bool UsablePoint(ChartArea a, Series s, int i) { return Usable(a.AxisX, X(s, i)) && Usable(a.AxisY, Y(s.Points[i])); }

        static Pen MakePen(Color c, float w, ChartDashStyle d)
        {
            var p = new Pen(c, Math.Max(1, w));
            p.DashStyle = d == ChartDashStyle.Dot ? DashStyle.Dot : d == ChartDashStyle.DashDot ? DashStyle.DashDot : DashStyle.Solid;
            return p;
        }

        static StringFormat Align(ContentAlignment c)
        {
            int v = (int)c;
            var f = new StringFormat();
            f.Alignment = (v & 0x111) != 0 ? StringAlignment.Near : (v & 0x222) != 0 ? StringAlignment.Center : StringAlignment.Far;
            f.LineAlignment = v < 0x10 ? StringAlignment.Near : v < 0x100 ? StringAlignment.Center : StringAlignment.Far;
            return f;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Render(e.Graphics);
            base.OnPaint(e);
        }

        internal void LayoutNow()
        {
            using (var bmp = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(bmp)) Layout(g);
        }

        public void ResetAutoValues() { Invalidate(); }

        internal void Render(Graphics g)
        {
            Layout(g);
            g.Clear(BackColor);
            var size = new SizeF(Width, Height);
            float ty = 2;
            foreach (var t in Titles)
            {
                RectangleF r;
                if (t.Position.Auto) { float h = g.MeasureString(t.Text, Font, Width - 4).Height + 2; r = new RectangleF(2, ty, Width - 4, h); ty += h; }
                else r = t.Position.ToPixels(size);
                if (!t.BackColor.IsEmpty) using (var b = new SolidBrush(t.BackColor)) g.FillRectangle(b, r);
                using (var b = new SolidBrush(t.ForeColor)) using (var f = Align(t.Alignment))
                {
                    if (!t.Position.Auto) f.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
                    g.DrawString(t.Text, Font, b, r, f);
                }
            }
            foreach (var l in Legends)
                foreach (var it in l.Items)
                {
                    var r = it.Rect;
                    using (var b = new SolidBrush(it.Color)) g.FillRectangle(b, r.X + 2, r.Y + r.Height / 2 - 4, 22, 8);
                    g.DrawString(it.Text, Font, Brushes.Black, r.X + 28, r.Y + 1);
                }
            foreach (var a in ChartAreas)
            {
                if (!a.BackColor.IsEmpty) using (var b = new SolidBrush(a.BackColor)) g.FillRectangle(b, a.PlotRect);
                if (IsPie(a)) DrawPie(g, a); else DrawArea(g, a);
            }
        }

        void DrawArea(Graphics g, ChartArea a)
        {
            var pr = a.PlotRect;
            bool dates = Dates(a);
            using (var grid = new Pen(Color.LightGray))
            using (var tick = new Pen(a.AxisX.MajorTickMark.LineColor))
            using (var center = new StringFormat { Alignment = StringAlignment.Center })
            using (var right = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center })
            {
                float last = float.MinValue;
                foreach (var v in Ticks(a.AxisX, dates))
                {
                    float x = C(a.AxisX.ValueToPixelPosition(v));
                    g.DrawLine(grid, x, pr.Top, x, pr.Bottom);
                    g.DrawLine(tick, x, pr.Bottom, x, pr.Bottom + 4);
                    string s = a.AxisX.Label(v, dates);
                    float w = g.MeasureString(s, Font).Width;
                    if (x - w / 2 < last) continue;
                    g.DrawString(s, Font, Brushes.Black, x, pr.Bottom + 5, center);
                    last = x + w / 2 + 2;
                }
                tick.Color = a.AxisY.MajorTickMark.LineColor;
                last = float.MaxValue;
                foreach (var v in Ticks(a.AxisY, false))
                {
                    float y = C(a.AxisY.ValueToPixelPosition(v));
                    g.DrawLine(grid, pr.Left, y, pr.Right, y);
                    g.DrawLine(tick, pr.Left - 4, y, pr.Left, y);
                    if (y + Font.Height / 2 > last) continue;
                    g.DrawString(a.AxisY.Label(v, false), Font, Brushes.Black, pr.Left - 5, y, right);
                    last = y - Font.Height / 2;
                }
                g.DrawLine(Pens.Black, pr.Left, pr.Top, pr.Left, pr.Bottom);
                g.DrawLine(Pens.Black, pr.Left, pr.Bottom, pr.Right, pr.Bottom);
                if (a.AxisX.Title != "") g.DrawString(a.AxisX.Title, Font, Brushes.Black, pr.X + pr.Width / 2, pr.Bottom + 5 + 2 * Font.Height, center);
                if (a.AxisY.Title != "")
                {
                    var st = g.Save();
                    g.TranslateTransform(a.TitleX, pr.Y + pr.Height / 2);
                    g.RotateTransform(-90);
                    using (var f = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                        g.DrawString(a.AxisY.Title, Font, Brushes.Black, 0, 0, f);
                    g.Restore(st);
                }
            }
            g.SetClip(pr);
            foreach (var s in SeriesIn(a)) DrawSeries(g, a, s);
            DrawCursor(g, a.CursorX, a, true);
            DrawCursor(g, a.CursorY, a, false);
            var c = a.CursorX;
            if (!double.IsNaN(c.SelectionStart) && !double.IsNaN(c.SelectionEnd))
            {
                float x0 = C(a.AxisX.ValueToPixelPosition(c.SelectionStart)), x1 = C(a.AxisX.ValueToPixelPosition(c.SelectionEnd));
                using (var b = new SolidBrush(Color.FromArgb(80, Color.Gray))) g.FillRectangle(b, Math.Min(x0, x1), pr.Top, Math.Abs(x1 - x0), pr.Height);
            }
            g.ResetClip();
        }

        void DrawCursor(Graphics g, Cursor c, ChartArea a, bool vertical)
        {
            if (double.IsNaN(c.Position)) return;
            var pr = a.PlotRect;
            using (var p = MakePen(c.LineColor, c.LineWidth, c.LineDashStyle))
            {
                if (vertical) { float x = C(a.AxisX.ValueToPixelPosition(c.Position)); g.DrawLine(p, x, pr.Top, x, pr.Bottom); }
                else { float y = C(a.AxisY.ValueToPixelPosition(c.Position)); g.DrawLine(p, pr.Left, y, pr.Right, y); }
            }
        }

        void DrawSeries(Graphics g, ChartArea a, Series s)
        {
            if (s.ChartType == SeriesChartType.Column)
            {
                float w = ColumnWidth(a, s), yb = C(a.AxisY.ValueToPixelPosition(Math.Max(a.AxisY.ViewMin, Math.Min(a.AxisY.ViewMax, a.AxisY.IsLogarithmic ? a.AxisY.ViewMin : 0))));
                for (int i = 0; i < s.Points.Count; i++)
                {
                    if (!UsablePoint(a, s, i)) continue;
                    var p = Pix(a, s, i);
                    using (var b = new SolidBrush(PointColor(s, i))) g.FillRectangle(b, p.X - w / 2, Math.Min(p.Y, yb), w, Math.Abs(yb - p.Y));
                }
                return;
            }
            var run = new List<PointF>();
            bool perPoint = false;
            foreach (var p in s.Points) perPoint |= !p.Color.IsEmpty;
            using (var pen = MakePen(ColorOf(s), s.BorderWidth, s.BorderDashStyle))
            {
                for (int i = 0; i <= s.Points.Count; i++)
                {
                    if (i < s.Points.Count && UsablePoint(a, s, i))
                    {
                        var p = Pix(a, s, i);
                        if (perPoint && run.Count > 0) { pen.Color = PointColor(s, i); g.DrawLine(pen, run[run.Count - 1], p); }
                        run.Add(p);
                        continue;
                    }
                    if (run.Count > 1 && !perPoint) g.DrawLines(pen, run.ToArray());
                    run.Clear();
                }
            }
        }

        float ColumnWidth(ChartArea a, Series s)
        {
            float gap = a.PlotRect.Width / Math.Max(1, s.Points.Count);
            for (int i = 1; i < s.Points.Count; i++)
            {
                float d = Math.Abs(C(a.AxisX.ValueToPixelPosition(X(s, i))) - C(a.AxisX.ValueToPixelPosition(X(s, i - 1))));
                if (d > 0) gap = Math.Min(gap, d);
            }
            return Math.Max(1, gap * 0.8f);
        }

        // Slices as (start angle, sweep) in degrees, clockwise from the top.
        List<float[]> Slices(Series s)
        {
            double total = 0;
            foreach (var p in s.Points) total += Math.Abs(Y(p));
            var list = new List<float[]>();
            float start = -90;
            foreach (var p in s.Points)
            {
                float sweep = total > 0 ? (float)(Math.Abs(Y(p)) / total * 360) : 0;
                list.Add(new[] { start, sweep });
                start += sweep;
            }
            return list;
        }

        Series PieSeries(ChartArea a) { foreach (var s in SeriesIn(a)) if (s.ChartType == SeriesChartType.Pie) return s; return null; }

        void DrawPie(Graphics g, ChartArea a)
        {
            var s = PieSeries(a);
            var sl = Slices(s);
            var r = a.PlotRect;
            for (int i = 0; i < sl.Count; i++)
            {
                if (sl[i][1] <= 0) continue;
                using (var b = new SolidBrush(PointColor(s, i))) g.FillPie(b, r.X, r.Y, r.Width, r.Height, sl[i][0], sl[i][1]);
                if (s["PieLabelStyle"] == "Disabled") continue;
                double mid = (sl[i][0] + sl[i][1] / 2) * Math.PI / 180;
                string text = s.Points[i].AxisLabel + (s.IsValueShownAsLabel ? " " + Y(s.Points[i]) : "");
                using (var f = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                    g.DrawString(text, Font, Brushes.Black, r.X + r.Width / 2 + (float)Math.Cos(mid) * r.Width / 3, r.Y + r.Height / 2 + (float)Math.Sin(mid) * r.Height / 3, f);
            }
        }

        // Every element under (x, y), the legend first, then data points in series order, gridlines
        // and the plotting area.
        List<HitTestResult> Hits(int x, int y, bool ignoreTransparent)
        {
            LayoutNow();
            var hits = new List<HitTestResult>();
            foreach (var l in Legends)
                foreach (var it in l.Items)
                    if (it.Rect.Contains(x, y)) hits.Add(new HitTestResult { ChartElementType = ChartElementType.LegendItem, Object = it });
            foreach (var a in ChartAreas)
            {
                var pr = a.PlotRect;
                if (IsPie(a))
                {
                    var s = PieSeries(a);
                    double dx = x - (pr.X + pr.Width / 2), dy = y - (pr.Y + pr.Height / 2);
                    if (dx * dx + dy * dy > pr.Width * pr.Width / 4) continue;
                    double ang = Math.Atan2(dy, dx) * 180 / Math.PI;
                    var sl = Slices(s);
                    for (int i = 0; i < sl.Count; i++)
                        if (((ang - sl[i][0]) % 360 + 360) % 360 < sl[i][1]) hits.Add(PointHit(a, s, i));
                    continue;
                }
                var near = RectangleF.Inflate(pr, Tol, Tol);
                if (!near.Contains(x, y)) continue;
                foreach (var s in SeriesIn(a))
                {
                    if (ignoreTransparent && ColorOf(s).A == 0) continue;
                    int i = HitPoint(a, s, x, y);
                    if (i >= 0) hits.Add(PointHit(a, s, i));
                }
                foreach (var ax in new[] { a.AxisX, a.AxisY })
                    foreach (var v in Ticks(ax, ax.IsX && Dates(a)))
                        if (Math.Abs(ax.ValueToPixelPosition(v) - (ax.IsX ? x : y)) <= 2)
                        {
                            hits.Add(new HitTestResult { ChartElementType = ChartElementType.Gridlines, ChartArea = a, Axis = ax });
                            break;
                        }
                if (pr.Contains(x, y)) hits.Add(new HitTestResult { ChartElementType = ChartElementType.PlottingArea, ChartArea = a });
            }
            return hits;
        }

        static HitTestResult PointHit(ChartArea a, Series s, int i)
        {
            return new HitTestResult { ChartElementType = ChartElementType.DataPoint, ChartArea = a, Object = s.Points[i], PointIndex = i };
        }

        // The point of a series under (x, y): a column containing it, or the point nearest in X
        // on a line segment (or marker) within a few pixels.
        int HitPoint(ChartArea a, Series s, int x, int y)
        {
            int best = -1;
            float bestD = Tol, w = s.ChartType == SeriesChartType.Column ? Math.Max(3, ColumnWidth(a, s)) : 0;
            float yb = C(a.AxisY.ValueToPixelPosition(a.AxisY.IsLogarithmic ? a.AxisY.ViewMin : 0));
            PointF prev = PointF.Empty;
            int prevI = -1;
            for (int i = 0; i < s.Points.Count; i++)
            {
                if (!UsablePoint(a, s, i)) { prevI = -1; continue; }
                var p = Pix(a, s, i);
                if (w > 0)
                {
                    if (Math.Abs(x - p.X) <= w / 2 && y >= Math.Min(p.Y, yb) - 1 && y <= Math.Max(p.Y, yb) + 1) best = i;
                    continue;
                }
                float d = Dist(x, y, p, p);
                if (d < bestD) { bestD = d; best = i; }
                if (prevI >= 0)
                {
                    d = Dist(x, y, prev, p);
                    if (d < bestD) { bestD = d; best = Math.Abs(x - prev.X) < Math.Abs(x - p.X) ? prevI : i; }
                }
                prev = p; prevI = i;
            }
            return best;
        }

        static float Dist(float x, float y, PointF a, PointF b)
        {
            float dx = b.X - a.X, dy = b.Y - a.Y, len = dx * dx + dy * dy;
            float t = len > 0 ? Math.Max(0, Math.Min(1, ((x - a.X) * dx + (y - a.Y) * dy) / len)) : 0;
            float ex = a.X + t * dx - x, ey = a.Y + t * dy - y;
            return (float)Math.Sqrt(ex * ex + ey * ey);
        }

        public HitTestResult HitTest(int x, int y)
        {
            var hits = Hits(x, y, false);
            return hits.Count > 0 ? hits[0] : new HitTestResult { ChartElementType = ChartElementType.Nothing };
        }

        public HitTestResult[] HitTest(int x, int y, bool ignoreTransparent, params ChartElementType[] requestedElement)
        {
            var list = Hits(x, y, ignoreTransparent);
            if (requestedElement.Length > 0) list.RemoveAll(h => Array.IndexOf(requestedElement, h.ChartElementType) < 0);
            return list.ToArray();
        }

        // A left drag in a plot whose CursorX allows selection selects an X range; on release the
        // range becomes a zoom view when the axis is zoomable.
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                foreach (var a in ChartAreas)
                    if (a.CursorX.IsUserSelectionEnabled && !IsPie(a) && a.PlotRect.Contains(e.Location))
                    {
                        selecting = a;
                        a.CursorX.SelectionStart = a.CursorX.SelectionEnd = a.AxisX.PixelPositionToValue(e.X);
                        break;
                    }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (selecting != null)
            {
                var pr = selecting.PlotRect;
                double v = selecting.AxisX.PixelPositionToValue(Math.Max(pr.Left, Math.Min(pr.Right, e.X)));
                selecting.CursorX.SelectionEnd = v;
                selecting.CursorX.Position = v;
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (selecting != null)
            {
                var c = selecting.CursorX;
                var ax = selecting.AxisX;
                if (ax.ScaleView.Zoomable && Math.Abs(ax.ValueToPixelPosition(c.SelectionEnd) - ax.ValueToPixelPosition(c.SelectionStart)) >= 3)
                    ax.ScaleView.Views.Push(new[] { Math.Min(c.SelectionStart, c.SelectionEnd), Math.Max(c.SelectionStart, c.SelectionEnd) });
                c.SelectionStart = c.SelectionEnd = double.NaN;
                selecting = null;
                Invalidate();
            }
            base.OnMouseUp(e);
        }
    }
}
