// Stands in for System.Windows.Forms.DataVisualization.Charting.Chart: the chart control.
using System.ComponentModel;
using System.Drawing;
using System.IO;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public partial class Chart : Control, ISupportInitialize
    {
        public Chart()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            ChartAreas = new ChartAreaCollection(this);
            Series = new SeriesCollection(this);
            Legends = new LegendCollection(this);
            Titles = new TitleCollection(this);
            BackColor = Color.White;
        }

        public ChartAreaCollection ChartAreas { get; }
        public SeriesCollection Series { get; }
        public LegendCollection Legends { get; }
        public TitleCollection Titles { get; }
        public Color BackSecondaryColor { get; set; } = Color.Empty;
        public bool SuppressExceptions { get; set; }

        public void BeginInit() { }
        public void EndInit() { Invalidate(); }

        public void SaveImage(Stream imageStream, ChartImageFormat format)
        {
            using (var bmp = new Bitmap(Math.Max(1, Width), Math.Max(1, Height)))
            {
                using (var g = Graphics.FromImage(bmp)) Render(g);
                bmp.Save(imageStream, System.Drawing.Imaging.ImageFormat.Bmp);
            }
        }
    }
}
