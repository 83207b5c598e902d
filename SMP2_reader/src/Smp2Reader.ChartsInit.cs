/*
 * Sets up the measurement chart (chart1), the live chart (chartLive) and the samples grid, and
 * builds the column layout of each per-measurement DataTable in _SamplesTable.
 * GUI_chartInitTemporal and GUI_chartInitFrequency each rebuild chart1's series and X/Y scaling,
 * then finish with GUI_chartInitCommun. That shared step resets the Y range, zoom and cursors and
 * builds the Y title from the selected measurement. The live-chart init methods work the same way:
 * the two temporal ones go through GUI_chartLiveInitCommons, while the FFT one configures
 * chartLive by itself. SamplesTableInit chooses columns from data type, sampling mode, peak and
 * GPS flags; dataGridSamplesFill relies on that column order when it formats the grid and picks
 * header text.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Drawing;
using Utils;
using ProbeSpecs;
using Physics;
using static Physics.EmData;
using static Physics.Geometry;
using SMP2_reader.Properties;


namespace SMP2_reader
{
    public partial class Smp2Reader : Form
    {
        /// <summary>
        /// Rebuilds chart1 for a time-based measurement. With peakValue it adds "t_p" then "t",
        /// labelled max fast RMS/RMS when fastRMS is set and peak/field otherwise. Without
        /// peakValue it adds "t" and "t_avg", and fastRMS has no effect. These series names are the
        /// same strings used as column names in SamplesTableInit.
        /// </summary>
        private void GUI_chartInitTemporal(bool peakValue, bool fastRMS = false)
        {
            // The FFT axis checklist applies only to the frequency chart, which makes it visible
            // again in GUI_chartInitFrequency.
            checkedListBoxFFTAxes.Visible = false;

            // Clearing first means repeated calls replace the series instead of adding to them.
            chart1.Series.Clear();

            if (peakValue == true)
            {
                if (fastRMS == true)
                {
                    GuiUtils.chartAddSerie(chart1, "t_p", Resources.Max_fast_RMS, ChartValueType.DateTime);
                    GuiUtils.chartAddSerie(chart1, "t", Resources.RMS, ChartValueType.DateTime);
                }
                else
                {
                    GuiUtils.chartAddSerie(chart1, "t_p", Resources.peak, ChartValueType.DateTime);
                    GuiUtils.chartAddSerie(chart1, "t", Resources.Field, ChartValueType.DateTime);
                }
            }
            else
            {
                GuiUtils.chartAddSerie(chart1, "t", Resources.Field, ChartValueType.DateTime);
                GuiUtils.chartAddSerie(chart1, "t_avg", Resources.Average, ChartValueType.DateTime);
            }

            //==============================================================
            //      AXIS X

            chart1.ChartAreas[0].AxisX.LabelStyle.Format = _dateFormat + Environment.NewLine + _timeFormat;
            
            // NaN puts Interval, Minimum and Maximum back to automatic. This undoes the fixed
            // 0..span range and span/40 interval that GUI_chartInitFrequency sets on the same
            // chart area.
            chart1.ChartAreas[0].AxisX.Interval = Double.NaN;
            chart1.ChartAreas[0].AxisX.IntervalType = DateTimeIntervalType.Auto;
            chart1.ChartAreas[0].AxisX.Minimum = Double.NaN;
            chart1.ChartAreas[0].AxisX.Maximum = Double.NaN;

            //==============================================================
            //      AXIS Y

            chart1.ChartAreas[0].AxisY.LabelStyle.Format = "g";

            // Must be switched off explicitly because GUI_chartInitFrequency leaves this axis
            // logarithmic.
            chart1.ChartAreas[0].AxisY.IsLogarithmic = false;

            // Called last because it resets the Y range and zoom after the series exist. It also
            // reads _ItemMeasureSelected.Tag, so a measurement must be selected before this method
            // runs.
            GUI_chartInitCommun();
        }

        /// <summary>
        /// Shared tail of both chart1 init paths. It autoscales Y, allows range selection and zoom
        /// on X only, styles both cursors, clears any zoom and rebuilds the Y axis title. The title
        /// is the unit string, followed by the limit name, working frequency and frequency column
        /// text when they apply.
        /// </summary>
        private void GUI_chartInitCommun()
        {
            //==============================================================
            //      AXIS Y

            chart1.ChartAreas[0].AxisY.Minimum = Double.NaN;
            // NaN lets the Y axis scale itself to whatever series data is added afterwards.
            chart1.ChartAreas[0].AxisY.Maximum = Double.NaN;

            //==============================================================
            //      CURSOR X

            chart1.ChartAreas[0].CursorX.IsUserEnabled = false;

            // Only the X axis is zoomable, so dragging a selection narrows time or frequency while
            // Y keeps its automatic range.
            chart1.ChartAreas[0].CursorX.IsUserSelectionEnabled = true;
            chart1.ChartAreas[0].AxisX.ScaleView.Zoomable = true;

            //==============================================================
            //      CURSOR Y

            chart1.ChartAreas[0].CursorY.IsUserEnabled = false;

            chart1.ChartAreas[0].CursorY.IsUserSelectionEnabled = false;
            chart1.ChartAreas[0].AxisY.ScaleView.Zoomable = false;

            //==============================================================
            //      CONFIGURATION

            chart1.ChartAreas[0].CursorX.LineColor = Color.Red;
            chart1.ChartAreas[0].CursorX.LineWidth = 2;
            chart1.ChartAreas[0].CursorX.LineDashStyle = ChartDashStyle.Solid;
            // An interval of 0 lets the cursor stop at any position instead of snapping to
            // interval steps.
            chart1.ChartAreas[0].CursorX.Interval = 0;

            chart1.ChartAreas[0].CursorY.LineColor = Color.Red;
            chart1.ChartAreas[0].CursorY.LineWidth = 1;
            chart1.ChartAreas[0].CursorY.LineDashStyle = ChartDashStyle.Dot;
            chart1.ChartAreas[0].CursorY.Interval = 0;

            //zoom
            chart1.ChartAreas[0].AxisX.ScaleView.ZoomReset(99999);
            chart1.ChartAreas[0].AxisX.ScrollBar.ButtonStyle = 
                ScrollBarButtonStyles.SmallScroll;

            // ZoomReset(99999) undoes up to 99999 saved zoom steps on each axis, which in practice
            // returns both axes to the full view left from any earlier zoom.
            chart1.ChartAreas[0].AxisY.ScaleView.ZoomReset(99999);
            chart1.ChartAreas[0].AxisY.ScrollBar.ButtonStyle =
                ScrollBarButtonStyles.SmallScroll;
            
            // The title always starts with the unit text. Everything appended below is joined onto
            // this string, so it is rebuilt from scratch on every call.
            chart1.ChartAreas[0].AxisY.Title = FieldUnits.GetUnitString(
                ((infoListViewMeasurement)_ItemMeasureSelected.Tag).units);
            // The limit name goes on a second title line only for a real limit; Limit.Id.None and
            // Limit.Id.Not_Selectable leave the unit alone.
            if (((infoListViewMeasurement)_ItemMeasureSelected.Tag).limit != Limit.Id.None
                && ((infoListViewMeasurement)_ItemMeasureSelected.Tag).limit != Limit.Id.Not_Selectable)
            {
                chart1.ChartAreas[0].AxisY.Title += Environment.NewLine +  
                    Limit.getName(((infoListViewMeasurement)_ItemMeasureSelected.Tag).limit);

                // The working frequency is appended only when it is greater than zero, formatted
                // with FrequencyFormatProvider using "{0:f}". Zero or negative values add nothing.
                if (_ItemMeasureSelectedTag.workingFrequency > 0)
                {
                    chart1.ChartAreas[0].AxisY.Title += " " + Resources.calculated_at + " " +
                        String.Format(new FrequencyFormatProvider(), "{0:f}", _ItemMeasureSelectedTag.workingFrequency);
                }
                
                // For Frequencies data the title shows the selected row's cell from the list view
                // column whose key is "frequencies", so that column key must exist in the
                // measurement list.
                if(_ItemMeasureSelectedTag.data_type == Probes.DataType.Frequencies)
                {
                    chart1.ChartAreas[0].AxisY.Title += " " + Resources.at + " " + 
                        _ItemMeasureSelected.SubItems[_ItemMeasureSelected.ListView.Columns.IndexOfKey("frequencies")].Text;
                }
            }

        }

        /// <summary>
        /// Live temporal view. Its legend is the Field resource text, which
        /// GUI_chartLiveInitCommons uses to decide whether to clear the charts.
        /// </summary>
        private void GUI_chartLivelInit_Temporal()
        {
            GUI_chartLiveInitCommons(Resources.Field);
        }

        private void GUI_chartLiveTemporalInit_Freq()
        {
            // In frequency mode the legend comes from the group box caption, so any change to that
            // caption clears the live charts on the next init.
            GUI_chartLiveInitCommons(groupBoxLiveFieldValues.Text);
        }

        /// <summary>
        /// The legend text marks which quantity the live chart currently shows. If it does not
        /// start with legend_text, the charts are cleared before relabelling. After that it sets a
        /// date-time X axis, a linear autoscaled Y axis, and hides the limit-line list and button.
        /// </summary>
        private void GUI_chartLiveInitCommons(string legend_text)
        {
          
            //New Axis and serie is required if the unit changed
            if (chartLive.Series[0].LegendText.StartsWith(legend_text) == false)
            {
                // Example: after GUI_chartLiveInit_FFT the legend reads "FFT X", which does not
                // start with the Field text, so old FFT points are cleared. StartsWith still
                // accepts a legend that carries extra text after the prefix. The clear goes
                // through CallMethodThatUpdatesControlUI rather than calling GUI_ClearLiveCharts
                // directly.
                chartLive.CallMethodThatUpdatesControlUI(GUI_ClearLiveCharts);
            }

            //==============================================================
            //      AXIS X

            chartLive.Series[0].LegendText = legend_text;

            // Restores date-time X values, which GUI_chartLiveInit_FFT switches to Double.
            chartLive.Series[0].XValueType = ChartValueType.DateTime;
            
            chartLive.ChartAreas[0].AxisX.Interval = Double.NaN;
            chartLive.ChartAreas[0].AxisX.IntervalType = DateTimeIntervalType.Auto;
            chartLive.ChartAreas[0].AxisX.Minimum = Double.NaN;
            chartLive.ChartAreas[0].AxisX.Maximum = Double.NaN;

            chartLive.ChartAreas[0].AxisX.LabelStyle.Format = _dateFormat + Environment.NewLine + _timeFormat;
            
            //==============================================================
            //      AXIS Y

            chartLive.ChartAreas[0].AxisY.LabelStyle.Format = "g";
          
            chartLive.ChartAreas[0].AxisY.IsLogarithmic = false;

            chartLive.ChartAreas[0].AxisY.Minimum = Double.NaN;
            chartLive.ChartAreas[0].AxisY.Maximum = Double.NaN;

            // Limit lines are hidden in both temporal live modes.
            listViewLiveChartLimitLines.Visible = false;
            buttonLiveLimitLines.Visible = false;

        }

        /// <summary>
        /// Unlike GUI_chartLiveInitCommons, this always clears chartLive. The legend is "FFT" plus
        /// a space and the axis letter for X, Y or Z; any other Axis value leaves just "FFT". The X
        /// axis is numeric from 0 with an automatic maximum, and Y is logarithmic.
        /// </summary>
        private void GUI_chartLiveInit_FFT(Physics.Geometry.Axis fft_axis)
        {
            string axis_string = String.Empty;
            GUI_chartClear(chartLive);

            chartLive.Series[0].LegendText = "FFT";

            // we add the axis choice in the legend
            if (fft_axis == Physics.Geometry.Axis.X || fft_axis == Physics.Geometry.Axis.Y ||
                fft_axis == Physics.Geometry.Axis.Z)
            {
                // The surrounding check ensures one of the three cases matches, so axis_string is
                // never left empty when it is appended.
                switch(fft_axis)
                {
                    case Physics.Geometry.Axis.X:
                        axis_string = "X";
                       break;
                    case Physics.Geometry.Axis.Y:
                         axis_string = "Y";
                         break;
                    case Physics.Geometry.Axis.Z:
                        axis_string = "Z";
                        break;
                }

                chartLive.Series[0].LegendText += " " + axis_string;
            }


            //Axis X
            chartLive.Series[0].XValueType = ChartValueType.Double;
            
            
            chartLive.ChartAreas[0].AxisX.Interval = Double.NaN;


            // Number interval type, a fixed minimum of 0 and the "0" label format replace the
            // date-time scaling set for temporal views.
            chartLive.ChartAreas[0].AxisX.IntervalType = DateTimeIntervalType.Number;
            chartLive.ChartAreas[0].AxisX.Minimum = 0;
            chartLive.ChartAreas[0].AxisX.Maximum = Double.NaN;

            chartLive.ChartAreas[0].AxisX.LabelStyle.Format = "0";

            //AXIS Y
            chartLive.ChartAreas[0].AxisY.LabelStyle.Format = "g";
            
            // A logarithmic axis in MS Chart needs strictly positive Y values.
            // GUI_chartLiveInitCommons switches it back to linear.
            chartLive.ChartAreas[0].AxisY.IsLogarithmic = true;

            chartLive.ChartAreas[0].AxisY.Minimum = Double.NaN;
            chartLive.ChartAreas[0].AxisY.Maximum = Double.NaN;
        }
/// <summary>
/// GUI_chartInitFrequency
/// </summary>
        private void GUI_chartInitFrequency()
        {
            // Rebuilds chart1 for an FFT measurement with four Double series: "FFT", "x", "y",
            // "z". chartUpdateAxesChoice is called after they are added, so it works with these
            // series.
            chart1.Series.Clear();
            
            GuiUtils.chartAddSerie(chart1, "FFT", "FFT", ChartValueType.Double);
            GuiUtils.chartAddSerie(chart1, "x", "X", ChartValueType.Double);
            GuiUtils.chartAddSerie(chart1, "y", "Y", ChartValueType.Double);
            GuiUtils.chartAddSerie(chart1, "z", "Z", ChartValueType.Double);

            checkedListBoxFFTAxes.Visible = true;
            
            chartUpdateAxesChoice();

            //X axis
            chart1.ChartAreas[0].AxisX.Interval = 
                ((infoListViewMeasurement)_ItemMeasureSelected.Tag).span/40;

            // The X axis runs from 0 to the measurement's span, with a label step of span/40. For
            // example, a span of 1000 gives a step of 25 and 40 divisions. GUI_chartInitTemporal
            // resets these to NaN.
            chart1.ChartAreas[0].AxisX.IntervalType = DateTimeIntervalType.Number;
            chart1.ChartAreas[0].AxisX.Minimum = 0;
            chart1.ChartAreas[0].AxisX.Maximum =
                ((infoListViewMeasurement)_ItemMeasureSelected.Tag).span;

            chart1.ChartAreas[0].AxisX.LabelStyle.Format = "0";

            //Y axis
            chart1.ChartAreas[0].AxisY.LabelStyle.Format = "g";
          
            // Log scale for spectra; GUI_chartInitTemporal turns it off again.
            chart1.ChartAreas[0].AxisY.IsLogarithmic = true;

            // Common setup comes last for the same reasons as in the temporal path.
            GUI_chartInitCommun();
        }

        void dataGridSamplesClear()
        {
            // Unbinding removes the grid's columns and rows along with the data.
            GridViewSamples.DataSource = null;
        }
        /// <summary>
        /// dataGridSamplesFill
        /// </summary>
        void dataGridSamplesFill(DataTable my_datatable)
        {
            // Binds the table, then formats columns by index. This depends on the column order
            // from SamplesTableInit: discrete tables start "point", then "t" or "t_p". Logged
            // tables start "id", "date". FFT tables start "f", "FFT".
            GuiUtils.setDataSource(GridViewSamples, my_datatable);
            if (infoListViewMeasurement.getMeasDataType(_ItemMeasureSelected) != Probes.DataType.FFT)
            {
                // Discrete: column 0 is the integer point number, shown with "n0", and column 1 is
                // the first field value, shown with "g".
                if (infoListViewMeasurement.getMeasSamplingMode(_ItemMeasureSelected) == Probes.SamplingMode.Discrete)
                {
                    GridViewSamples.Columns[1].Width = 80;

                    GridViewSamples.Columns[0].DefaultCellStyle.Format = "n0";
                    GridViewSamples.Columns[1].DefaultCellStyle.Format = "g";       
                }
                else
                {
                    // Logged mode: column 1 is "date", so it is wider for the date-time text, and
                    // column 0 is the narrow row id.
                    GridViewSamples.Columns[1].Width = 130;

                    // Only a log interval of exactly 0.5 shows milliseconds; every other interval
                    // uses the long format without them.
                    if (infoListViewMeasurement.getMeasLogInterval(_ItemMeasureSelected) == 0.5)
                    {
                        GridViewSamples.Columns[1].DefaultCellStyle.Format = _longDateTimeFormatWithMillisecond;
                    }
                    else
                    {
                        GridViewSamples.Columns[1].DefaultCellStyle.Format = _longDateTimeFormat;   
                    }
                    

                    GridViewSamples.Columns[0].Width = 40;
                    GridViewSamples.Columns[0].DefaultCellStyle.Format = "n0";
                }
            }
            else
            {
                // FFT: column 0 is the frequency "f" and column 1 is the "FFT" value, both shown
                // with "g".
                GridViewSamples.Columns[0].Width = 80;

                GridViewSamples.Columns[0].DefaultCellStyle.Format = "g";
                GridViewSamples.Columns[1].DefaultCellStyle.Format = "g";
            }
            // "unit" is the last column SamplesTableInit adds to every table layout.
            GridViewSamples.Columns["unit"].Width = 60;
            // Keeps column 1 in display position 1 whatever display order the grid had before.
            GridViewSamples.Columns[1].DisplayIndex = 1;

            foreach (DataGridViewColumn col in GridViewSamples.Columns)
            {
                // Columns marked ReadOnly in the DataTable are hidden: the x/y/z and px/py/pz
                // components and laDouble/loDouble. Every grid column name must exist in
                // my_datatable for this lookup.
                col.Visible = !my_datatable.Columns[col.Name].ReadOnly;
         
                // The header comes from a resource keyed by the column name. If no resource
                // matches and no override below applies, c stays null and the header is left
                // unchanged.
                string c = Resources.ResourceManager.GetString(col.Name);
           
                //if it is a Fast RMS, the translations are different
                if(_ItemMeasureSelectedTag.fastRMS == true)
                {
                    switch(col.Name)
                    {
                        case "t_p":
                            c = Resources.Max_fast_RMS;
                            break;
                        case "px":
                            c = "x";
                            break;
                        case "py":
                            c = "y";
                            break;
                        case "pz":
                            c = "z";
                            break;
                        case "t":
                            c = "RMS";
                            break;
                    }
                }

                //for electric fields, adapt t label name
                if (_ItemMeasureSelectedTag.fieldType == Filtering.Electric
                    && col.Name == "t")
                {
                    c = Resources.DC_field;    
                }
  
                if (c != null)
                {
                    col.HeaderText = c;
                }
            }
        }
/// <summary>
/// SamplesTableInit()
/// </summary>
        private void SamplesTableInit(int index)
        {
            // Replaces _SamplesTable[index] with a new empty table. The same index is used for
            // listViewMeasurement.Items and for _measurementDataTable.Rows, so both must hold the
            // same measurement at that position. "unit" is always the last column.
            _SamplesTable[index] = new DataTable();

            if (infoListViewMeasurement.getMeasDataType(listViewMeasurement.Items[index]) != Probes.DataType.FFT)
            {
                if (infoListViewMeasurement.getMeasSamplingMode(listViewMeasurement.Items[index])
                        == Probes.SamplingMode.Discrete)
                {
                    // Discrete measurements are keyed by an integer point number.
                    _SamplesTable[index].Columns.Add("point", Type.GetType("System.Int32"));

                    // When peak is the main value, "t_p" comes right after the key and becomes
                    // grid column 1. The read-only peak components follow, then "t".
                    if (infoListViewMeasurement.isPeakValuePrincipalValue(listViewMeasurement.Items[index]))
                    {
                        _SamplesTable[index].Columns.Add("t_p").DataType = Type.GetType("System.Double");

                        _SamplesTable[index].Columns.Add("px", Type.GetType("System.Double")).ReadOnly = true;
                        _SamplesTable[index].Columns.Add("py", Type.GetType("System.Double")).ReadOnly = true;
                        _SamplesTable[index].Columns.Add("pz", Type.GetType("System.Double")).ReadOnly = true;

                        _SamplesTable[index].Columns.Add("t").DataType = Type.GetType("System.Double");
                    }
                    else
                    {
                        _SamplesTable[index].Columns.Add("t").DataType = Type.GetType("System.Double");

                        _SamplesTable[index].Columns.Add("x", Type.GetType("System.Double")).ReadOnly = true;
                        _SamplesTable[index].Columns.Add("y", Type.GetType("System.Double")).ReadOnly = true;
                        _SamplesTable[index].Columns.Add("z", Type.GetType("System.Double")).ReadOnly = true;


                        // A trailing "t_p" is added only when the probe has the peak feature for
                        // the HF_Ex range, the data type is not Frequencies and the DC value is
                        // not the main value.
                        if (ProbeFeatures.hasFeaturePeak(_measurementDataTable.Rows[index]["probe"].ToString(), 
                                                        ProbeNumbering.Id.HF_Ex,
                                                        ProbeNumbering.Id.HF_Ex) &&
                        infoListViewMeasurement.getMeasDataType(listViewMeasurement.Items[index]) != Probes.DataType.Frequencies
                        && !infoListViewMeasurement.isDCValuePrincipalValue(listViewMeasurement.Items[index]))
                        {
                            _SamplesTable[index].Columns.Add("t_p").DataType = Type.GetType("System.Double");
                        }
                    }
                }
                else
                {
                    // Logged (non-discrete) measurements are keyed by an integer id plus a
                    // date-time column, which dataGridSamplesFill formats.
                    _SamplesTable[index].Columns.Add("id", Type.GetType("System.Int32"));
                    _SamplesTable[index].Columns.Add("date").DataType = Type.GetType("System.DateTime");

                    if (infoListViewMeasurement.isPeakValuePrincipalValue(listViewMeasurement.Items[index]))
                    {
                        _SamplesTable[index].Columns.Add("t_p").DataType = Type.GetType("System.Double");

                        _SamplesTable[index].Columns.Add("px", Type.GetType("System.Double")).ReadOnly = true;
                        _SamplesTable[index].Columns.Add("py", Type.GetType("System.Double")).ReadOnly = true;
                        _SamplesTable[index].Columns.Add("pz", Type.GetType("System.Double")).ReadOnly = true;

                        _SamplesTable[index].Columns.Add("t").DataType = Type.GetType("System.Double");
                    }
                    else
                    {
                        _SamplesTable[index].Columns.Add("t").DataType = Type.GetType("System.Double");
                        // Only logged non-peak tables have "t_avg", which matches the average
                        // series GUI_chartInitTemporal adds when peakValue is false.
                        _SamplesTable[index].Columns.Add("t_avg").DataType = Type.GetType("System.Double");

                        _SamplesTable[index].Columns.Add("x", Type.GetType("System.Double")).ReadOnly = true;
                        _SamplesTable[index].Columns.Add("y", Type.GetType("System.Double")).ReadOnly = true;
                        _SamplesTable[index].Columns.Add("z", Type.GetType("System.Double")).ReadOnly = true;

                        if (ProbeFeatures.hasFeaturePeak(_measurementDataTable.Rows[index]["probe"].ToString(),
                             ProbeNumbering.Id.HF_Ex,
                             ProbeNumbering.Id.HF_Ex) &&
                        infoListViewMeasurement.getMeasDataType(listViewMeasurement.Items[index]) != Probes.DataType.Frequencies &&
                        !infoListViewMeasurement.isDCValuePrincipalValue(listViewMeasurement.Items[index]))
                        {
                            _SamplesTable[index].Columns.Add("t_p").DataType = Type.GetType("System.Double");
                        }
                    }
                }

                // GPS tables store latitude and longitude twice. The ReadOnly Double copies are
                // hidden in the grid; "la" and "lo" are added without a type, so they are string
                // columns and stay visible. Height and pdop follow.
                if (((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).gps == true)
                {
                    _SamplesTable[index].Columns.Add("laDouble", Type.GetType("System.Double")).ReadOnly = true;
                    _SamplesTable[index].Columns.Add("la");

                    _SamplesTable[index].Columns.Add("loDouble", Type.GetType("System.Double")).ReadOnly = true;
                    _SamplesTable[index].Columns.Add("lo");

                    _SamplesTable[index].Columns.Add("h", Type.GetType("System.Double"));
                    _SamplesTable[index].Columns.Add("pdop", Type.GetType("System.Double"));
                }
            }
            else//frequency measurement
            {
                // FFT tables hold the frequency "f", the "FFT" value and read-only per-axis
                // components, which match the four series of GUI_chartInitFrequency.
                _SamplesTable[index].Columns.Add("f").DataType = Type.GetType("System.Double");
                _SamplesTable[index].Columns.Add("FFT", Type.GetType("System.Double"));

                _SamplesTable[index].Columns.Add("x", Type.GetType("System.Double")).ReadOnly = true;
                _SamplesTable[index].Columns.Add("y", Type.GetType("System.Double")).ReadOnly = true;
                _SamplesTable[index].Columns.Add("z", Type.GetType("System.Double")).ReadOnly = true;

            }
            // Added last in every layout; dataGridSamplesFill sets this column's width by its
            // name.
            _SamplesTable[index].Columns.Add("unit", Type.GetType("System.String"));
        }
    }
}
