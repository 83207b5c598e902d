// Stands in for System.Windows.Forms.DataVisualization.Charting (enums the SMP2 reader uses).
namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>
    /// These enums hold only some of the library's members, with different numeric values.
    /// </summary>
    public enum ChartDashStyle { Solid, Dot, DashDot }
    public enum ChartElementType { Nothing, DataPoint, PlottingArea, Gridlines, LegendItem }
    public enum ChartImageFormat { Bmp }
    public enum ChartValueType { Auto, Double, DateTime }
    public enum DateTimeIntervalType { Auto, Number }
    public enum Docking { Top, Right }
    public enum LegendStyle { Table, Row }
    public enum ScrollBarButtonStyles { SmallScroll }
    public enum SeriesChartType { Line, FastLine, Column, Pie }
    public enum TextOrientation { Horizontal }
}
