// Stands in for System.Windows.Forms.DataVisualization.Charting: the chart elements and their collections.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class ElementPosition
    {
        float x, y, w, h;
        // Setting a coordinate turns automatic placement off.
        public bool Auto { get; set; } = true;
        public float X { get { return x; } set { x = value; Auto = false; } }
        public float Y { get { return y; } set { y = value; Auto = false; } }
        public float Width { get { return w; } set { w = value; Auto = false; } }
        public float Height { get { return h; } set { h = value; Auto = false; } }

        // The rectangle in pixels of a chart of the given size (positions are percentages).
        internal RectangleF ToPixels(SizeF size)
        {
            return new RectangleF(x * size.Width / 100f, y * size.Height / 100f, w * size.Width / 100f, h * size.Height / 100f);
        }
    }

    public class LabelStyle { public string Format { get; set; } = ""; }

    public class TickMark { public Color LineColor { get; set; } = Color.Black; }

    public class AxisScrollBar { public ScrollBarButtonStyles ButtonStyle { get; set; } }

    public class AxisScaleView
    {
        internal readonly Stack<double[]> Views = new Stack<double[]>();
        internal Chart Chart;
        public bool Zoomable { get; set; } = true;
        public bool IsZoomed { get { return Views.Count > 0; } }
        public void ZoomReset() { ZoomReset(1); }
        public void ZoomReset(int numberOfViews)
        {
            for (int i = 0; i < numberOfViews && Views.Count > 0; i++) Views.Pop();
            if (Chart != null) Chart.Invalidate();
        }
    }

    public class Cursor
    {
        internal Chart Chart;
        internal double SelectionStart = double.NaN, SelectionEnd = double.NaN;
        double position = double.NaN;
        public double Position { get { return position; } set { position = value; if (Chart != null) Chart.Invalidate(); } }
        public void SetCursorPosition(double newPosition) { Position = newPosition; }
        public bool IsUserEnabled { get; set; }
        public bool IsUserSelectionEnabled { get; set; }
        public Color LineColor { get; set; } = Color.Red;
        public int LineWidth { get; set; } = 1;
        public ChartDashStyle LineDashStyle { get; set; } = ChartDashStyle.Solid;
        public double Interval { get; set; } = 1;
    }

    // The chart axis (named ChartAxis: "Axis" would clash with Physics.Geometry.Axis in the callers).
    public class ChartAxis
    {
        internal readonly ChartArea Area;
        internal readonly bool IsX;
        double minimum = double.NaN, maximum = double.NaN;
        // Effective (automatic or set) limits and interval from the last layout.
        internal double AutoMin = double.NaN, AutoMax = double.NaN;
        // Pixel positions of the visible minimum and maximum from the last layout.
        internal float PixMin, PixMax;

        internal ChartAxis(ChartArea area, bool isX) { Area = area; IsX = isX; ScaleView.Chart = area.Chart; }

        public double Minimum { get { return double.IsNaN(SetMinimum) ? AutoMin : minimum; } set { minimum = value; Changed(); } }
        public double Maximum { get { return double.IsNaN(SetMaximum) ? AutoMax : maximum; } set { maximum = value; Changed(); } }
        // A limit of 0 or less on a logarithmic axis counts as automatic.
        internal double SetMinimum { get { return log && minimum <= 0 ? double.NaN : minimum; } }
        internal double SetMaximum { get { return log && maximum <= 0 ? double.NaN : maximum; } }
        public double Interval { get; set; } = double.NaN;
        public DateTimeIntervalType IntervalType { get; set; }
        bool log;
        public bool IsLogarithmic { get { return log; } set { log = value; Changed(); } }
        public bool IsStartedFromZero { get; set; } = true;
        public bool IsLabelAutoFit { get; set; } = true;
        public string Title { get; set; } = "";
        public LabelStyle LabelStyle { get; } = new LabelStyle();
        public TickMark MajorTickMark { get; } = new TickMark();
        public AxisScaleView ScaleView { get; } = new AxisScaleView();
        public AxisScrollBar ScrollBar { get; } = new AxisScrollBar();

        void Changed() { if (Area.Chart != null) Area.Chart.Invalidate(); }

        // The visible range: the zoomed view or the axis limits.
        internal double ViewMin { get { return ScaleView.IsZoomed ? ScaleView.Views.Peek()[0] : Minimum; } }
        internal double ViewMax { get { return ScaleView.IsZoomed ? ScaleView.Views.Peek()[1] : Maximum; } }
        internal double T(double v) { return log ? Math.Log10(v) : v; }
        internal double TInv(double t) { return log ? Math.Pow(10, t) : t; }

        public double ValueToPixelPosition(double value)
        {
            double a = T(ViewMin), b = T(ViewMax);
            return PixMin + (T(value) - a) / (b - a) * (PixMax - PixMin);
        }

        public double PixelPositionToValue(double position)
        {
            double a = T(ViewMin), b = T(ViewMax);
            return TInv(a + (position - PixMin) / (PixMax - PixMin) * (b - a));
        }

        // The label text of an axis value.
        internal string Label(double v, bool dates)
        {
            if (dates) return DateTime.FromOADate(v).ToString(LabelStyle.Format == "" ? "g" : LabelStyle.Format);
            return v.ToString(LabelStyle.Format == "" ? "G6" : LabelStyle.Format);
        }
    }

    public class ChartArea
    {
        internal Chart Chart;
        internal RectangleF PlotRect;
        internal float TitleX;
        public ChartArea() : this(null, "") { }
        internal ChartArea(Chart chart, string name)
        {
            Chart = chart; Name = name;
            AxisX = new ChartAxis(this, true); AxisY = new ChartAxis(this, false); AxisY2 = new ChartAxis(this, false);
        }
        public string Name { get; set; }
        public Color BackColor { get; set; } = Color.Empty;
        public ChartAxis AxisX { get; }
        public ChartAxis AxisY { get; }
        public ChartAxis AxisY2 { get; }
        public Cursor CursorX { get; } = new Cursor();
        public Cursor CursorY { get; } = new Cursor();
        public ElementPosition Position { get; } = new ElementPosition();

        internal void Attach(Chart chart)
        {
            Chart = chart;
            AxisX.ScaleView.Chart = AxisY.ScaleView.Chart = AxisY2.ScaleView.Chart = chart;
            CursorX.Chart = CursorY.Chart = chart;
        }

        public void RecalculateAxesScale()
        {
            if (Chart != null) Chart.LayoutNow();
        }
    }

    public class DataPoint
    {
        internal DataPoint() { YValues = new double[] { 0 }; }
        public DataPoint(double xValue, string yValues)
        {
            XValue = xValue;
            YValues = Array.ConvertAll(yValues.Split(','), s => double.Parse(s, CultureInfo.InvariantCulture));
        }
        public double XValue { get; internal set; }
        public double[] YValues { get; internal set; }
        public Color Color { get; set; } = Color.Empty;
        internal string AxisLabel = "";
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        readonly Series series;
        bool suspended;
        internal DataPointCollection(Series s) { series = s; }

        public int AddXY(double xValue, double yValue)
        {
            var p = new DataPoint { XValue = xValue, YValues = new[] { yValue } };
            Add(p);
            return Count - 1;
        }

        public int AddXY(object xValue, params object[] yValue)
        {
            var p = new DataPoint { YValues = Array.ConvertAll(yValue, v => Convert.ToDouble(v, CultureInfo.InvariantCulture)) };
            if (xValue is DateTime) p.XValue = ((DateTime)xValue).ToOADate();
            else if (xValue is string) p.AxisLabel = (string)xValue;
            else p.XValue = Convert.ToDouble(xValue, CultureInfo.InvariantCulture);
            Add(p);
            return Count - 1;
        }

        /// <summary>
        /// Suspending only sets a flag here, so one ResumeUpdates ends any number of nested
        /// SuspendUpdates calls and redraws at once; the library counts the calls and resumes only
        /// when every suspend has been matched.
        /// </summary>
        public void SuspendUpdates() { suspended = true; }
        public void ResumeUpdates() { suspended = false; Changed(); }

        void Changed() { if (!suspended && series.Chart != null) series.Chart.Invalidate(); }
        protected override void InsertItem(int index, DataPoint item) { base.InsertItem(index, item); Changed(); }
        protected override void SetItem(int index, DataPoint item) { base.SetItem(index, item); Changed(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed(); }
        protected override void ClearItems() { base.ClearItems(); Changed(); }
    }

    public class Series
    {
        internal Chart Chart;
        readonly Dictionary<string, string> custom = new Dictionary<string, string>();
        public Series() : this("") { }
        public Series(string name) { Name = name; Points = new DataPointCollection(this); }
        public string Name { get; set; }
        public string ChartArea { get; set; } = "";
        public string Legend { get; set; } = "";
        public int YValuesPerPoint { get; set; } = 1;
        public string Label { get; set; } = "";
        public SeriesChartType ChartType { get; set; } = SeriesChartType.Column;
        public ChartValueType XValueType { get; set; }
        public DataPointCollection Points { get; }
        public bool IsXValueIndexed { get; set; }
        Color color = Color.Empty;
        bool enabled = true;
        public Color Color { get { return color; } set { color = value; if (Chart != null) Chart.Invalidate(); } }
        public int BorderWidth { get; set; } = 1;
        public ChartDashStyle BorderDashStyle { get; set; } = ChartDashStyle.Solid;
        public string LegendText { get; set; } = "";
        public bool IsVisibleInLegend { get; set; } = true;
        public bool IsValueShownAsLabel { get; set; }
        public bool Enabled { get { return enabled; } set { enabled = value; if (Chart != null) Chart.Invalidate(); } }
        public string this[string name]
        {
            get { string v; return custom.TryGetValue(name, out v) ? v : null; }
            set { custom[name] = value; }
        }
    }

    public class LegendItem
    {
        internal LegendItem(string seriesName, string text, Color color) { SeriesName = seriesName; Text = text; Color = color; }
        public string SeriesName { get; }
        internal string Text;
        internal Color Color;
        internal RectangleF Rect;
    }

    public class LegendCellColumn { public ContentAlignment Alignment { get; set; } = ContentAlignment.MiddleCenter; }

    public class LegendCellColumnCollection : Collection<LegendCellColumn> { }

    public class Legend
    {
        internal readonly List<LegendItem> Items = new List<LegendItem>();
        internal RectangleF Rect;
        public Legend() : this("") { }
        internal Legend(string name) { Name = name; }
        public string Name { get; set; }
        public Docking Docking { get; set; } = Docking.Right;
        public float MaximumAutoSize { get; set; } = 50;
        public StringAlignment Alignment { get; set; }
        public LegendStyle LegendStyle { get; set; }
        public ElementPosition Position { get; } = new ElementPosition();
        public LegendCellColumnCollection CellColumns { get; } = new LegendCellColumnCollection();
    }

    public class Title
    {
        public Title(string text) { Text = text; }
        public string Text { get; set; } = "";
        public Color BackColor { get; set; } = Color.Empty;
        public Color ForeColor { get; set; } = Color.Black;
        public TextOrientation TextOrientation { get; set; }
        public ContentAlignment Alignment { get; set; } = ContentAlignment.MiddleCenter;
        public ElementPosition Position { get; } = new ElementPosition();
    }

    public class HitTestResult
    {
        public ChartElementType ChartElementType { get; internal set; }
        public object Object { get; internal set; }
        public ChartArea ChartArea { get; internal set; }
        public ChartAxis Axis { get; internal set; }
        public int PointIndex { get; internal set; } = -1;
    }

    // Collections: changes redraw the owning chart; named ones look elements up by name.
    public class ChartAreaCollection : Collection<ChartArea>
    {
        readonly Chart chart;
        internal ChartAreaCollection(Chart c) { chart = c; }
        public ChartArea this[string name] { get { foreach (var a in this) if (a.Name == name) return a; throw new ArgumentException("Chart area '" + name + "' not found"); } }
        public ChartArea Add(string name) { var a = new ChartArea(chart, name); Add(a); return a; }
        protected override void InsertItem(int index, ChartArea item) { item.Attach(chart); base.InsertItem(index, item); chart.Invalidate(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); chart.Invalidate(); }
        protected override void ClearItems() { base.ClearItems(); chart.Invalidate(); }
    }

    public class SeriesCollection : Collection<Series>
    {
        readonly Chart chart;
        internal SeriesCollection(Chart c) { chart = c; }
        public Series this[string name] { get { var s = FindByName(name); if (s == null) throw new ArgumentException("Series '" + name + "' not found"); return s; } }
        public Series FindByName(string name) { foreach (var s in this) if (s.Name == name) return s; return null; }
        public Series Add(string name) { var s = new Series(name); Add(s); return s; }
        protected override void InsertItem(int index, Series item) { item.Chart = chart; base.InsertItem(index, item); chart.Invalidate(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); chart.Invalidate(); }
        protected override void ClearItems() { base.ClearItems(); chart.Invalidate(); }
    }

    public class LegendCollection : Collection<Legend>
    {
        readonly Chart chart;
        internal LegendCollection(Chart c) { chart = c; }
        public Legend this[string name] { get { foreach (var l in this) if (l.Name == name) return l; throw new ArgumentException("Legend '" + name + "' not found"); } }
        public Legend Add(string name) { var l = new Legend(name); Add(l); return l; }
        /// <summary>
        /// Only inserting a legend redraws the chart in this stub; removing, replacing or clearing
        /// legends leaves the chart as drawn, unlike the library, whose element collections redraw
        /// on any change.
        /// </summary>
        protected override void InsertItem(int index, Legend item) { base.InsertItem(index, item); chart.Invalidate(); }
    }

    public class TitleCollection : Collection<Title>
    {
        readonly Chart chart;
        internal TitleCollection(Chart c) { chart = c; }
        /// <summary>
        /// As with legends, only inserting a title redraws here; removing, replacing or clearing
        /// titles does not, unlike the library.
        /// </summary>
        protected override void InsertItem(int index, Title item) { base.InsertItem(index, item); chart.Invalidate(); }
    }
}
