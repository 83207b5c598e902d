using System;
using System.Drawing;
using System.Windows.Forms.DataVisualization.Charting;

namespace Utils
{
    /// <summary>Thread-safe helpers for the series of a Chart.</summary>
    public static partial class GuiUtils
    {
        /// <summary>Removes the points of every series; the series themselves stay.</summary>
        public static void ClearChart(Chart chart)
        {
            RunOnUI(chart, () =>
            {
                foreach (Series s in chart.Series)
                    s.Points.Clear();
            });
        }

        /// <summary>Adds a line series with the given name, legend text and X value type.</summary>
        public static void chartAddSerie(Chart chart, string name, string legend_text, ChartValueType x_value_type)
        {
            RunOnUI(chart, () =>
            {
                Series s = new Series(name);
                s.LegendText = legend_text;
                s.XValueType = x_value_type;
                s.ChartType = SeriesChartType.Line;
                chart.Series.Add(s);
            });
        }

        /// <summary>Appends (x, y) to the named series; x is an int index, a DateTime or a double.</summary>
        public static void chartAddPointInSerie(Chart chart, string series, object x, double y)
        {
            RunOnUI(chart, () => chart.Series[series].Points.AddXY(x, y));
        }

        public static void chartSetColorPoint(Chart chart, string series, int point_index, Color color)
        {
            RunOnUI(chart, () => chart.Series[series].Points[point_index].Color = color);
        }

        public static void hideSerie(Chart chart, string series)
        {
            SerieEnable(chart, series, false);
        }

        public static void SerieEnable(this Chart chart, string series_name, bool enabled)
        {
            RunOnUI(chart, () => chart.Series[series_name].Enabled = enabled);
        }
    }
}
