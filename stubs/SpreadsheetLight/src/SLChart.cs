// Stands in for SpreadsheetLight.Charts (SLChart and the axis/title members the SMP2 reader's Excel
// export sets). The settings are kept here; ChartParts writes them as a DrawingML chart part.
using System.Collections.Generic;
using ClosedXML.Excel;

namespace SpreadsheetLight.Charts
{
    /// <summary>
    /// These enums hold one member each, unlike SpreadsheetLight's, which offer further variants
    /// such as stacked columns; SetChartType below ignores the value it is given and sets only the
    /// chart kind.
    /// </summary>
    public enum SLColumnChartType { ClusteredColumn }
    public enum SLLineChartType { Line }
    public enum SLScatterChartType { ScatterWithStraightLines }

    internal enum ChartKind { Column, Line, Scatter }

    public class SLChart
    {
        internal readonly IXLWorksheet Source;
        internal readonly int StartRow, CatCol, EndRow;
        internal readonly List<int> SeriesCols;
        internal IXLWorksheet Host;
        internal ChartKind Kind = ChartKind.Column;
        internal double Top, Left, Bottom, Right;

        public SLValueAxis PrimaryValueAxis { get; private set; }
        public SLTextAxis PrimaryTextAxis { get; private set; }
        public SLPlotArea PlotArea { get; private set; }

        internal SLChart(IXLWorksheet source, int startRow, int catCol, int endRow, List<int> seriesCols)
        {
            Source = source; StartRow = startRow; CatCol = catCol; EndRow = endRow; SeriesCols = seriesCols;
            PrimaryValueAxis = new SLValueAxis();
            PrimaryTextAxis = new SLTextAxis();
            PlotArea = new SLPlotArea();
            Top = 1; Left = 1; Bottom = 16; Right = 8;
        }

        public void SetChartType(SLColumnChartType t) { Kind = ChartKind.Column; }
        public void SetChartType(SLLineChartType t) { Kind = ChartKind.Line; }
        public void SetChartType(SLScatterChartType t) { Kind = ChartKind.Scatter; }

        /// <summary>Anchor in 0-based (fractional) rows and columns: N is the edge of row/column N+1.</summary>
        public void SetChartPosition(double top, double left, double bottom, double right)
        {
            Top = top; Left = left; Bottom = bottom; Right = right;
        }

        internal SLChart Copy(IXLWorksheet host)
        {
            var c = (SLChart)MemberwiseClone();
            c.Host = host;
            c.PrimaryValueAxis = (SLValueAxis)PrimaryValueAxis.Clone();
            c.PrimaryTextAxis = (SLTextAxis)PrimaryTextAxis.Clone();
            return c;
        }
    }

    public abstract class SLAxis
    {
        public SLTitle Title { get; private set; }
        public bool ShowTitle { get; set; }
        protected SLAxis() { Title = new SLTitle(); }

        internal SLAxis Clone()
        {
            var a = (SLAxis)MemberwiseClone();
            a.Title = new SLTitle { Text = Title.Text, Rotated270 = Title.Rotated270 };
            return a;
        }
    }

    public class SLValueAxis : SLAxis
    {
        public double? LogarithmicScale { get; set; }
        internal double? OtherAxisCrossing;
        /// <summary>Where the other (X) axis crosses this one.</summary>
        public void SetOtherAxisCrossing(double value) { OtherAxisCrossing = value; }
    }

    public class SLTextAxis : SLAxis
    {
        public bool SourceLinked { get; set; } = true;
        public string FormatCode { get; set; }
    }

    public class SLTitle
    {
        public string Text { get; set; }
        internal bool Rotated270;
        public void SetTextRotated270Degrees() { Rotated270 = true; }
    }

    /// <summary>Plot-area shape settings are not written, so clearing them changes nothing.</summary>
    public class SLPlotArea
    {
        public void ClearShapeProperties() { }
    }
}
