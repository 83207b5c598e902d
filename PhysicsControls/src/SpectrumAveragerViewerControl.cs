/*
 * Plots spectra from a SpectrumAverager on one chart with a logarithmic Y axis: the last spectrum,
 * the quadratic average, and the max and min envelopes, each as its own named series. SetAverager
 * subscribes to the averager's new-spectrum event, and each event runs GUI_UpdateTabLive through
 * GuiUtils.CallMethodThatUpdatesControlUI. That method empties the four lines, refills them in the
 * chosen display unit and rewrites the title with the time covered. The chart area, series, title
 * and legend are built once, the first time the control becomes visible, and their layout is
 * reapplied on visibility changes and on resizes of the control and its parent. Callers can add or
 * remove extra dashed lines by name, clicking a legend item hides or restores its series, and
 * mouse moves show tooltips for data points and legend items.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Utils;
using Physics;
using static Physics.Geometry;
using System.Windows.Forms.DataVisualization.Charting;
using System.IO;

namespace PhysicsControls
{
    /// <summary>
    /// A user control wrapping a single docked chart whose content is built lazily and refreshed
    /// from averager events.
    /// </summary>
    public class SpectrumAveragerViewerControl : UserControl
    {
        /// <summary>
        /// Name of the only chart area that GUI_CreateGraph adds; GUI_PlaceControls looks it up by
        /// this name.
        /// </summary>
        protected const string CHART_AREA_NAME = "draw";
        protected const string LEGEND_NAME = "VLegend";
        private const string GRAPH_TITLE = "FFT";
        
        /// <summary>
        /// The four built-in series names double as legend texts and as keys into _color_by_series
        /// and the per-update line data.
        /// </summary>
        protected const string LINE_FFT_LAST = "FFT-last";
        protected const string LINE_FFT_AVG = "FFT-avg";
        protected const string LINE_FFT_ENVELOPE_MAX = "FFT-max";
        protected const string LINE_FFT_ENVELOPE_MIN = "FFT-min";
        
        public ChartAreaCollection ChartAreas
        {
            get { return chartFft.ChartAreas; }
        }

        /// <summary>
        /// Exposes the inner chart so callers can style it or read it directly.
        /// </summary>
        public Chart Chart { get { return chartFft; } }

        private SpectrumAverager _averager = null;
        
        /// <summary>
        /// Set once the chart area, series, title and legend exist; layout and live updates do
        /// nothing until then, because they index those objects by name or position.
        /// </summary>
        private bool _graphs_created = false;

        /// <summary>
        /// Unit that plotted values and tooltips are converted to; until SetDisplayUnit is called
        /// it holds the enum's default value.
        /// </summary>
        private Physics.FieldUnits.Units _display_unit;

        ToolTip _tooltip = new ToolTip();
        /// <summary>
        /// Remembers each series' visible colour so a series hidden by a legend click (made
        /// transparent) can be given its colour back.
        /// </summary>
        Dictionary<string, Color> _color_by_series = new Dictionary<string, Color>();

        //constructor
        public SpectrumAveragerViewerControl()
        {
            InitializeComponent();

            this.VisibleChanged += new EventHandler(OnPlaceControlsEvent);
            this.VisibleChanged += new EventHandler(OnShownSubscribeToParentResizing);
            this.VisibleChanged += new EventHandler(SpectrumAveragerViewerControl_VisibleChanged);
            this.Resize += new EventHandler(SpectrumAveragerViewerControl_Resize);
        }

        ~SpectrumAveragerViewerControl()
        {
            this.SuspendLayout();
        }

        public void SetAverager(SpectrumAverager averager)
        {
            // Detaches from any previous averager so its spectra no longer trigger redraws here
            // and events are not handled twice.
            if (_averager != null)
            {
                _averager.OnnewSpectrumAdded -= _averager_OnnewSpectrumAdded;
            }

            _averager = averager;
            _averager.OnnewSpectrumAdded += _averager_OnnewSpectrumAdded;
        }

        public void SetDisplayUnit(Physics.FieldUnits.Units display_unit)
        {
            _display_unit = display_unit;
        }

        public bool GetSnapshot(out Bitmap img)
        {
            bool result = false;
            // The chart is rendered to BMP in memory and copied into a fresh Bitmap, so the
            // returned image does not depend on the stream that is disposed at the end of the
            // block.
            using (MemoryStream fft_ms = new MemoryStream())
            {
                chartFft.SaveImage(fft_ms, ChartImageFormat.Bmp);
                using (Bitmap stream_img = new Bitmap(fft_ms))
                {
                    img = new Bitmap(stream_img);
                }
                result = true;
            }
            // Returns true whenever it returns at all; a rendering failure surfaces as an
            // exception, not as false. The caller owns img and should dispose it.
            return result;
        }

        #region Curve control
        public void SeriesByNameRemove(string line_name)
        {
            foreach (Series series in chartFft.Series)
            {
                if (series.Name == line_name)
                {
                    // Removing from the collection while enumerating it is only possible because
                    // the loop breaks right after, before the enumerator advances again.
                    chartFft.Series.Remove(series);
                    // The saved colour is dropped too, so a later SeriesByNameAdd with the same
                    // name records the colour the new series has then.
                    if(_color_by_series.ContainsKey(line_name)){
                        _color_by_series.Remove(line_name);
                    }
                    break;
                }
            }
        }

        public void SeriesByNameAdd(string line_name, Dictionary<double, double> limit_values)
        {
            Series target = null;
            // Finds an existing series by name; if several shared a name, the last match would be
            // used.
            foreach (Series series in chartFft.Series)
            {
                if (series.Name == line_name)
                {
                    target = series;
                }
            }
            if (target == null)
            {
                // New reference lines are dash-dot lines, which sets them apart from the four
                // built-in lines.
                chartFft.Series.Add(line_name);
                target = chartFft.Series[line_name];
                chartFft.Series[line_name].ChartType = SeriesChartType.Line;
                chartFft.Series[line_name].BorderDashStyle = ChartDashStyle.DashDot;
                if (_color_by_series.ContainsKey(line_name))
                {
                    chartFft.Series[line_name].Color = _color_by_series[line_name];
                }
                else
                {
                    // A first-time name gets its current colour stored so legend clicks can
                    // restore it after hiding.
                    _color_by_series.Add(line_name, chartFft.Series[line_name].Color);
                }
            }
            else
            {
                // Calling again with an existing name replaces its points instead of appending to
                // them.
                target.Points.SuspendUpdates();
                target.Points.Clear();
                target.Points.ResumeUpdates();
            }

            target.Points.SuspendUpdates();
            foreach (KeyValuePair<double, double> vals in limit_values)
            {
                // Only positive values are plotted, since the Y axis is logarithmic; for example
                // {100: 2.5, 200: 0} adds a single point at (100, 2.5). Values are plotted as
                // given, without display-unit conversion.
                if (vals.Value > 0)
                {
                    target.Points.AddXY(vals.Key, vals.Value);
                }
            }
            target.Points.ResumeUpdates();
        }

        public void Clear()
        {
            // Clears both the averager's accumulated spectra and every point on the chart, so the
            // next update starts from the new data alone.
            if (_averager != null)
            {
                _averager.Clear();
            }
            GuiUtils.ClearChart(chartFft);
        }
        #endregion

        private void SpectrumAveragerViewerControl_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                // The graph is built once; later visibility changes only reapply the layout.
                if (!_graphs_created)
                {
                    GuiUtils.CallMethodThatUpdatesControlUI(chartFft, GUI_CreateGraph);
                    _graphs_created = true;
                }

                GuiUtils.CallMethodThatUpdatesControlUI(this, GUI_PlaceControls);
            }
        }

        private void SpectrumAveragerViewerControl_Resize(object sender, EventArgs e)
        {
            GuiUtils.CallMethodThatUpdatesControlUI(this, GUI_PlaceControls);
        }

        /// <summary>
        /// requests controls to be placed again
        /// for use with the parent control
        /// </summary>
        private void OnPlaceControlsEvent(object sender, EventArgs e)
        {
            GuiUtils.CallMethodThatUpdatesControlUI(this, GUI_PlaceControls);
        }

        private void OnShownSubscribeToParentResizing(object sender, EventArgs e)
        {
            // This handler unsubscribes itself, so the parent's Resize is hooked only once, on the
            // first visibility change. Handlers run in the order they were added, so this runs
            // after OnPlaceControlsEvent, which finds no graph yet and does nothing.
            this.VisibleChanged -= OnShownSubscribeToParentResizing;
            this.Parent.Resize += OnPlaceControlsEvent;
        }

        private void GUI_PlaceControls()
        {
            // Positions are percentages of the chart: the plot area fills the width and the lower
            // 95 %, while the title and legend share the top 5 % strip.
            if (_graphs_created)
            {
                chartFft.ChartAreas[CHART_AREA_NAME].Position.X = 0; // X
                chartFft.ChartAreas[CHART_AREA_NAME].Position.Width = 100; // WIDTH
                chartFft.ChartAreas[CHART_AREA_NAME].Position.Y = 5; // Y
                chartFft.ChartAreas[CHART_AREA_NAME].Position.Height = 95; // HEIGHT

                chartFft.Titles[0].Position.Auto = false;
                // Each chained assignment also stores the value in a local, so the legend can be
                // placed from the title's box.
                var ti_x = chartFft.Titles[0].Position.X = 1; // X
                var ti_w = chartFft.Titles[0].Position.Width = 20; // WIDTH
                var ti_y = chartFft.Titles[0].Position.Y = 1; // Y
                var ti_h = chartFft.Titles[0].Position.Height = 4; // HEIGHT
                chartFft.Titles[0].Alignment = System.Drawing.ContentAlignment.TopLeft;

                chartFft.Legends[LEGEND_NAME].Position.Auto = false;
                // With the title at X 1 and width 20, the legend starts at X 21 and takes the
                // remaining 79 % of the width, on the same row as the title.
                chartFft.Legends[LEGEND_NAME].Position.X = ti_x + ti_w; // X
                chartFft.Legends[LEGEND_NAME].Position.Width = 100 - chartFft.Legends[LEGEND_NAME].Position.X; // WIDTH
                chartFft.Legends[LEGEND_NAME].Position.Y = ti_y; // Y
                chartFft.Legends[LEGEND_NAME].Position.Height = ti_h; // HEIGHT

                // Items are pushed to the right end of the legend strip, away from the title at
                // the top left.
                chartFft.Legends[LEGEND_NAME].Alignment = System.Drawing.StringAlignment.Far;
                foreach (var column in chartFft.Legends[LEGEND_NAME].CellColumns)
                {
                    column.Alignment = System.Drawing.ContentAlignment.MiddleRight;
                }
            }
        }

        private void _averager_OnnewSpectrumAdded(Spectrum spectrum)
        {
            // Spectra may arrive at any time, so the redraw is routed through GuiUtils rather than
            // touching the chart directly here.
            GuiUtils.CallMethodThatUpdatesControlUI(chartFft, GUI_UpdateTabLive);
        }

        private void GUI_chartLiveFFTinit(Axis fft_axis)
        {
            // Empties every series before configuring a numeric X axis that starts at 0 and a
            // logarithmic Y axis. NaN limits and interval leave them to be computed automatically.
            GUI_chartLiveClear();
            chartFft.Series[0].XValueType = ChartValueType.Double;
            chartFft.ChartAreas[0].AxisX.Interval = double.NaN;
            chartFft.ChartAreas[0].AxisX.IntervalType = DateTimeIntervalType.Number;
            chartFft.ChartAreas[0].AxisX.Minimum = 0;
            chartFft.ChartAreas[0].AxisX.Maximum = double.NaN;
            chartFft.ChartAreas[0].AxisX.LabelStyle.Format = "0";
            chartFft.ChartAreas[0].AxisY.LabelStyle.Format = "g";
            chartFft.ChartAreas[0].AxisY.IsLogarithmic = true;
            chartFft.ChartAreas[0].AxisY.Minimum = double.NaN;
            chartFft.ChartAreas[0].AxisY.Maximum = double.NaN;
        }

        private void GUI_chartLiveClear()
        {
            try
            {
                foreach (Series series in chartFft.Series)
                {
                    // Points are removed from the end with updates suspended, so the chart is not
                    // redrawn once per removed point.
                    series.Points.SuspendUpdates();
                    while (series.Points.Count > 0)
                    {
                        series.Points.RemoveAt(series.Points.Count - 1);
                    }
                    series.Points.ResumeUpdates();
                }

            }
            catch (Exception ex)
            {
                // A failure while clearing is reported instead of being thrown back into the UI
                // call.
                ExceptionUtils.ReportProblem(ex);
            }
        }

        private void GUI_chartLiveClearFFTs()
        {
            // Only the four built-in lines are emptied; reference lines added by SeriesByNameAdd
            // keep their points across updates.
            List<string> series_names = new List<string>()
            {
                LINE_FFT_LAST,
                LINE_FFT_AVG,
                LINE_FFT_ENVELOPE_MAX,
                LINE_FFT_ENVELOPE_MIN
            };
            try
            {
                foreach (string series_name in series_names)
                {
                    // Indexing by name throws if a series is missing; the catch below reports that
                    // instead of propagating it.
                    Series series = chartFft.Series[series_name];
                    series.Points.SuspendUpdates();
                    while (series.Points.Count > 0)
                    {
                        series.Points.RemoveAt(series.Points.Count - 1);
                    }
                    series.Points.ResumeUpdates();
                }
            }
            catch (Exception ex)
            {
                ExceptionUtils.ReportProblem(ex);
            }
        }

        private void GUI_UpdateTabLive()
        {
            // Nothing is redrawn until the graph exists, an averager is attached and it holds at
            // least one spectrum.
            if (_graphs_created && _averager != null && _averager.spectrum_count > 0)
            {
                GUI_chartLiveClearFFTs();

                //we use last and averages to update graphs
                Spectrum last_sp;
                Spectrum avg_sp;

                Dictionary<double, double> fft_rfx;

                // Collects only the curves the averager could supply and convert; a missing curve
                // is left empty on the chart instead of stopping the update.
                Dictionary<string, Dictionary<double, double>> line_data = new Dictionary<string, Dictionary<double, double>>();

                if (_averager.GetLastSpectrum(out last_sp))
                {
                    if (last_sp.GetFreqValuePairs(out fft_rfx))
                    {
                        line_data.Add(LINE_FFT_LAST, fft_rfx);
                    }
                }
                if (_averager.GetQuadraticAvg(out avg_sp))
                {
                    if (avg_sp.GetFreqValuePairs(out fft_rfx))
                    {
                        line_data.Add(LINE_FFT_AVG, fft_rfx);
                    }
                }
                if (_averager.GetEnvelopeMax(out last_sp))
                {
                    if (last_sp.GetFreqValuePairs(out fft_rfx))
                    {
                        line_data.Add(LINE_FFT_ENVELOPE_MAX, fft_rfx);
                    }
                }
                if (_averager.GetEnvelopeMin(out last_sp))
                {
                    if (last_sp.GetFreqValuePairs(out fft_rfx))
                    {
                        line_data.Add(LINE_FFT_ENVELOPE_MIN, fft_rfx);
                    }
                }
                foreach (KeyValuePair<string, Dictionary<double, double>> kvp in line_data)
                {
                    chartFft.Series[kvp.Key].Points.SuspendUpdates();
                    foreach (KeyValuePair<double, double> coord in kvp.Value)
                    {
                        // Values are stored already converted to the display unit, which is why
                        // the point tooltip shows YValues directly next to that unit.
                        double value = Physics.FieldUnits.convertFieldFromDefaultUnit(coord.Value, _display_unit);
                        // Zero or negative values cannot be drawn on the logarithmic Y axis, so
                        // they are clamped to 1E-6.
                        if (value <= 0) value = 1E-6;
                        // Points at X <= 0 are skipped only while the X axis is logarithmic; on a
                        // linear axis a 0 Hz point is kept.
                        if ((!chartFft.ChartAreas[0].AxisX.IsLogarithmic || coord.Key > 0))
                        {
                            chartFft.Series[kvp.Key].Points.AddXY(coord.Key, value);
                            // A line appears in the legend only once at least one point has been
                            // plotted on it.
                            chartFft.Series[kvp.Key].IsVisibleInLegend = true;
                        }
                    }
                    chartFft.Series[kvp.Key].Points.ResumeUpdates();
                }

                // The scale is recomputed from the new points, and then the X minimum is pinned
                // back to 0.
                chartFft.ChartAreas[0].RecalculateAxesScale();
                chartFft.ChartAreas[0].AxisX.Minimum = 0;

                if (_averager.period_between_fft_ms > 0 && chartFft.Titles.Count > 0)
                {
                    // Both spans are whole seconds. For example, with a period of 500 ms, 30
                    // spectra held and 120 to average, the title reads "last 15 s / window of 60
                    // s", roughly, as formatted by StringUtils. The long cast makes the first
                    // product 64-bit before the division.
                    TimeSpan spectra_span = new TimeSpan(0, 0, 0, (int)((long)_averager.period_between_fft_ms * _averager.spectrum_count / 1000));
                    TimeSpan window_span = new TimeSpan(0, 0, (int)(_averager.period_between_fft_ms * _averager.max_spectra_to_average / 1000));
                    chartFft.Titles[0].Text = GRAPH_TITLE+ String.Format(" [last {0} / window of {1}]",
                                                        StringUtils.FormatTimeSpan(spectra_span, 0), StringUtils.FormatTimeSpan(window_span, 0));
                }
            }
        }

        private void GUI_CreateGraph()
        {
            // The Y axis is logarithmic from the start, which is why values are clamped to
            // positive numbers when plotted.
            chartFft.ChartAreas.Add(CHART_AREA_NAME);
            chartFft.ChartAreas[CHART_AREA_NAME].AxisY.IsLogarithmic = true;

            chartFft.Series.Add(LINE_FFT_LAST);
            chartFft.Series[LINE_FFT_LAST].ChartType = SeriesChartType.Line;
            chartFft.Series[LINE_FFT_LAST].Color = System.Drawing.Color.LightSalmon;
            chartFft.Series[LINE_FFT_LAST].BorderWidth = 1;
            chartFft.Series[LINE_FFT_LAST].LegendText = LINE_FFT_LAST;

            chartFft.Series.Add(LINE_FFT_AVG);
            chartFft.Series[LINE_FFT_AVG].ChartType = SeriesChartType.Line;
            chartFft.Series[LINE_FFT_AVG].Color = System.Drawing.Color.LightGreen;
            chartFft.Series[LINE_FFT_AVG].BorderWidth = 2;
            chartFft.Series[LINE_FFT_AVG].LegendText = LINE_FFT_AVG;

            chartFft.Series.Add(LINE_FFT_ENVELOPE_MAX);
            chartFft.Series[LINE_FFT_ENVELOPE_MAX].ChartType = SeriesChartType.Line;
            chartFft.Series[LINE_FFT_ENVELOPE_MAX].Color = System.Drawing.Color.DarkBlue;
            chartFft.Series[LINE_FFT_ENVELOPE_MAX].BorderWidth = 1;
            chartFft.Series[LINE_FFT_ENVELOPE_MAX].BorderDashStyle = ChartDashStyle.Dot;
            chartFft.Series[LINE_FFT_ENVELOPE_MAX].LegendText = LINE_FFT_ENVELOPE_MAX;

            chartFft.Series.Add(LINE_FFT_ENVELOPE_MIN);
            chartFft.Series[LINE_FFT_ENVELOPE_MIN].ChartType = SeriesChartType.Line;
            chartFft.Series[LINE_FFT_ENVELOPE_MIN].Color = System.Drawing.Color.LightBlue;
            chartFft.Series[LINE_FFT_ENVELOPE_MIN].BorderWidth = 1;
            chartFft.Series[LINE_FFT_ENVELOPE_MIN].BorderDashStyle = ChartDashStyle.Dot;
            chartFft.Series[LINE_FFT_ENVELOPE_MIN].LegendText = LINE_FFT_ENVELOPE_MIN;


             // The colour map is rebuilt from every series present now, keyed by legend text; for
             // the built-in lines that is the same as the series name the legend-click handler
             // looks up.
             _color_by_series = new Dictionary<string, Color>();
            foreach (var series in chartFft.Series)
            {
                _color_by_series.Add(series.LegendText, series.Color);
            }

            //title for FFT
            Title title3 = new Title(GRAPH_TITLE);
            title3.BackColor = Color.Transparent;
            title3.ForeColor = Color.Black;
            title3.TextOrientation = TextOrientation.Horizontal;
            // The title must be added before GUI_PlaceControls runs, because that method positions
            // Titles[0].
            chartFft.Titles.Add(title3);

            chartFft.Legends.Add(LEGEND_NAME);
            chartFft.Legends[LEGEND_NAME].LegendStyle = LegendStyle.Row;
            
            // Layout is applied here directly because _graphs_created is still false, so calls
            // through GUI_PlaceControls' guard elsewhere would skip it.
            GUI_PlaceControls();

            // Click and leave handlers are attached only once the series and legend exist;
            // MouseMove is already wired in InitializeComponent.
            chartFft.MouseDown += new System.Windows.Forms.MouseEventHandler(this.chartFft_MouseDown);
            chartFft.MouseLeave += new System.EventHandler(this.chartFft_MouseLeave);
        }

        private void chartFft_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            var result = this.chartFft.HitTest(e.X, e.Y);
            if (result != null && result.Object != null && result.Object is LegendItem)
            {
                LegendItem item = (LegendItem)result.Object;
                // Hiding sets the colour to transparent, so the series keeps its legend entry and
                // can be clicked again. Restoring uses the saved colour; with none saved the
                // series stays transparent.
                if (chartFft.Series[item.SeriesName].Color != Color.Transparent)
                {
                    chartFft.Series[item.SeriesName].Color = Color.Transparent;
                }
                else
                {
                    Color c;
                    if (_color_by_series.TryGetValue(item.SeriesName, out c))
                    {
                        chartFft.Series[item.SeriesName].Color = c;
                    }
                }
            }
        }

        // cache the last position when the mouse moved on the chart
        Point? _tooltip_prev_position = null;

        // a new handler for the mouse move event handler to display the tooltip
        private void chartFFT_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // save the current mouse position
            Point pos = e.Location;

            // if there's no change in the mouse position, do nothing
            if (_tooltip_prev_position.HasValue && pos == _tooltip_prev_position.Value) return;

            // clear all the existing tool tip
            _tooltip.RemoveAll();
            // Remembering the position makes a repeated event at the same point return early, so a
            // tooltip is not rebuilt and made to flicker.
            _tooltip_prev_position = pos;

            // Any exception raised while hit-testing or showing a tooltip is discarded, so mouse
            // movement never throws.
            try
            {
                DisplayToolTipForFftValue(pos);
                // The legend tooltip is checked after the value tooltip, so if both apply the
                // legend text is the one shown last.
                DisplayToolTipForLegend(pos);
            }
            catch { }
        }

        private void chartFft_MouseLeave(object sender, System.EventArgs e)
        {
            if (_tooltip != null)
            {
                _tooltip.Hide(chartFft);
            }
        }

        private void DisplayToolTipForLegend(Point pos)
        {
            var result = this.chartFft.HitTest(pos.X, pos.Y);
            if (result != null && result.Object != null && result.Object is LegendItem)
            {
                LegendItem item = (LegendItem)result.Object;
                string tip;
                // The hint tells the user what a click on this item would do, based on whether the
                // series is currently transparent.
                if (chartFft.Series[item.SeriesName].Color == Color.Transparent)
                    tip = "Click to show";
                else
                    tip = "Click to hide";

                _tooltip.Show(tip, this.chartFft, pos.X + 5, pos.Y - 15);
            }
        }

        private void DisplayToolTipForFftValue(Point pos)
        {
            // Passing false includes transparent, hidden series, and restricting the hit test to
            // data points returns every point under the cursor.
            var result = this.chartFft.HitTest(pos.X, pos.Y, false, ChartElementType.DataPoint);
            foreach (var item in result)
            {
                if (item.ChartElementType == ChartElementType.DataPoint)
                {
                    var prop = item.Object as DataPoint;
                    if (prop != null)
                    {
                        double pointXPixel = item.ChartArea.AxisX.ValueToPixelPosition(prop.XValue);
                        double pointYPixel = item.ChartArea.AxisY.ValueToPixelPosition(prop.YValues[0]);

                        // check if the cursor is really close to the point
                        if (Math.Abs(pos.X - pointXPixel) < 1 &&
                            Math.Abs(pos.Y - pointYPixel) < 3)
                        {
                            var tip = String.Format("{0} {1} @ {2}",
                                prop.YValues[0].ToString(),
                                Physics.FieldUnits.GetUnitString(_display_unit), 
                                StringUtils.FormatFrequency(prop.XValue));
                                
                            // The tip is offset 5 pixels right and 15 up so it does not sit under
                            // the cursor.
                            _tooltip.Show(tip, this.chartFft, pos.X + 5, pos.Y - 15);
                        }
                    }
                }
            }
        }

        #region COMPONENT
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer components container, then lets the base class dispose the
            // control and its children, including the chart.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Created by InitializeComponent and docked to fill the control; everything else in the
        /// class draws on it.
        /// </summary>
        private System.Windows.Forms.DataVisualization.Charting.Chart chartFft;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.chartFft = new System.Windows.Forms.DataVisualization.Charting.Chart();
            ((System.ComponentModel.ISupportInitialize)(this.chartFft)).BeginInit();
            this.SuspendLayout();
            // 
            // chartFft
            // 
            this.chartFft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartFft.Location = new System.Drawing.Point(0, 0);
            this.chartFft.Name = "chartFft";
            this.chartFft.Size = new System.Drawing.Size(824, 196);
            this.chartFft.TabIndex = 47;
            this.chartFft.Text = "chart2";
            this.chartFft.MouseMove += new System.Windows.Forms.MouseEventHandler(this.chartFFT_MouseMove);
            // 
            // SpectrumAveragerViewerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chartFft);
            this.Name = "SpectrumAveragerViewerControl";
            this.Size = new System.Drawing.Size(824, 196);
            ((System.ComponentModel.ISupportInitialize)(this.chartFft)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #endregion
    }
}
