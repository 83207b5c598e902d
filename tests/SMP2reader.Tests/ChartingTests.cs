using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms.DataVisualization.Charting;
using Xunit;

namespace SMP2reader.Tests
{
    public class ChartingTests
    {
        [Fact]
        public void DrawnLineIsFoundByHitTestUnlessTransparent()
        {
            var chart = new Chart { Size = new Size(400, 300) };
            chart.ChartAreas.Add("draw");
            var line = chart.Series.Add("FFT");
            line.ChartType = SeriesChartType.Line;
            line.Color = Color.Red;
            line.BorderWidth = 3;
            var hidden = chart.Series.Add("hidden");
            hidden.ChartType = SeriesChartType.Line;
            hidden.Color = Color.Transparent;
            for (int i = 0; i <= 10; i++) { line.Points.AddXY(i, i * i); hidden.Points.AddXY(i, 80.0); }
            var area = chart.ChartAreas[0];
            area.RecalculateAxesScale();

            int px = (int)Math.Round(area.AxisX.ValueToPixelPosition(5)), py = (int)Math.Round(area.AxisY.ValueToPixelPosition(25));
            var hits = chart.HitTest(px, py, false, ChartElementType.DataPoint);
            Assert.Single(hits);
            Assert.Equal(5, hits[0].PointIndex);
            Assert.Same(line.Points[5], hits[0].Object);

            var ms = new MemoryStream();
            chart.SaveImage(ms, ChartImageFormat.Bmp);
            ms.Position = 0;
            Assert.Equal(Color.Red.ToArgb(), new Bitmap(ms).GetPixel(px, py).ToArgb());

            int hy = (int)Math.Round(area.AxisY.ValueToPixelPosition(80));
            Assert.Single(chart.HitTest(px, hy, false, ChartElementType.DataPoint));
            Assert.Empty(chart.HitTest(px, hy, true, ChartElementType.DataPoint));
            Assert.Equal(ChartElementType.Nothing, chart.HitTest(1, 1).ChartElementType);
        }

        [Fact]
        public void LogarithmicAxisScalesToDecadesAndConvertsPixelsBack()
        {
            var chart = new Chart { Size = new Size(400, 300) };
            chart.ChartAreas.Add("draw");
            var s = chart.Series.Add("s");
            s.ChartType = SeriesChartType.Line;
            s.Points.AddXY(10.0, 0.02);
            s.Points.AddXY(20.0, 50.0);
            var y = chart.ChartAreas[0].AxisY;
            y.IsLogarithmic = true;
            Assert.True(double.IsNaN(y.Minimum));
            chart.ChartAreas[0].RecalculateAxesScale();
            Assert.Equal(0.01, y.Minimum, 9);
            Assert.Equal(100, y.Maximum, 9);
            Assert.Equal(y.ValueToPixelPosition(1), (y.ValueToPixelPosition(0.01) + y.ValueToPixelPosition(100)) / 2, 3);
            Assert.Equal(3.0, y.PixelPositionToValue(y.ValueToPixelPosition(3.0)), 6);
            Assert.Throws<ArgumentException>(() => chart.Series["missing"]);
        }
    }
}
