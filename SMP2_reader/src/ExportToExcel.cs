using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using System.Data;
using ProbeSpecs;
using Physics;
using System.Threading;
using SpreadsheetLight;
using SpreadsheetLight.Charts;
using SMP2_reader.Properties;
using Utils;
using System.Linq;
using FileSystem;
using GeoLoc;

namespace SMP2_reader
{
    /// <summary>
    /// Holds one workbook at a time in sl, and the constructor does not create it.
    /// initializeDocumentWithFormat or exportMeasurement must therefore run before
    /// exportAddMeasurementToExport, exportFinalize or exportSaveFile(string).
    /// </summary>
    class ExportToExcel
    {
        /// <summary>
        /// setHeaderUnit clears this for every item and sets it where it labels a derived µT column
        /// with an asterisk. The temporal and spatial writers read it after the chart to decide
        /// whether to write the far-field footnote.
        /// </summary>
        bool valueAmCalculated = false;

        /// <summary>
        /// The workbook being built, replaced by initializeDocumentWithFormat and by
        /// exportMeasurement. Writers target whichever worksheet is currently selected, so the
        /// Select, Rename and Copy calls decide where cells land.
        /// </summary>
        protected SLDocument sl;
        /// <summary>
        /// True only after the latest SaveAs succeeded. ExcelSetChartsToPaintEmptyCellsAsGaps
        /// returns without opening the file while it is false.
        /// </summary>
        private bool _saved;
        /// <summary>
        /// Sample rows of the measurement being written. Body writers pick cells by column name
        /// (id, date, point, t, x, y, z, f, FFT, la, lo, unit and the others in their switches).
        /// </summary>
        protected DataTable _SampleTable;
        /// <summary>
        /// Either the long format or the millisecond one, chosen per item by setCurrentTimeFormat
        /// and used for the header date rows.
        /// </summary>
        protected string _currentDateFormat;
        protected string _longDateTimeFormat;
        protected string _longDateTimeFormatWithMillisecond;
        protected bool _heightInFeet;
        protected string _serial;
        protected string _fimrwareVersion;
        protected string _model;
        /// <summary>
        /// Excel format code derived from _currentDateFormat. It styles the date cells, and a
        /// cut-down version of it becomes the time axis format of the scatter chart.
        /// </summary>
        private SLStyle styleDateTime;
        /// <summary>
        /// Snapshot rows of the current item. exportScreenShots removes the last row from this
        /// table in template layout, so the caller's table is changed.
        /// </summary>
        protected DataTable _snapshots;
        protected string _exportPath;


        /// <summary>
        /// Name of the sheet being written. exportAddMeasurementToExport replaces it with a
        /// per-item tab name, and exportHeader, the chart code and exportScreenShots all select the
        /// sheet by this value.
        /// </summary>
        protected string Report = "Report";
        /// <summary>
        /// Sheet that template-layout charts take their data range from before the chart is moved
        /// onto Report.
        /// </summary>
        protected string Data = "Data";
        protected string ScreenShots = "ScreenShots";
        /// <summary>
        /// Name of the sheet loaded from the template. It is the copy source for each measurement
        /// tab and is renamed to the summary sheet in exportFinalize. Unlike Report, it never
        /// changes.
        /// </summary>
        protected const string _report = "Report";
        /// <summary>
        /// Template layout rows: the chart starts no higher than row 42 and the map no higher than
        /// row 30. The map is requested at 180 by 180, and the data table titles always sit on row
        /// 80.
        /// </summary>
        private int _graphWithTemplatePosition = 42;
        private int _mapWithTemplatePosition = 30;
        private int _mapWithTemplateSize = 180;
        private int _lineMeasurementDataIfFormatedExcel = 80;


        /// <summary>
        /// One string row per exported item for the summary sheet. Rows from
        /// exportAddMeasurementToExport have ten fields: date, name, probe, samples, value, units,
        /// description, latitude, longitude and height. Index 4 (value) and index 6 (description)
        /// are rewritten after the body is written.
        /// </summary>
        private List<string[]> measurementList = new List<string[]>();



        /// <summary>
        /// Only stores values. No workbook exists until initializeDocumentWithFormat or
        /// exportMeasurement creates sl.
        /// </summary>
        public ExportToExcel(string exportPath, string serial, string firmwareVersion, string model, string longDateTimeFormat, string longDateTimeFormatWithMillisecond, bool heigthInFeet)
        {
            _serial = serial;
            _fimrwareVersion = firmwareVersion;
            _model = model;
            _longDateTimeFormat = longDateTimeFormat;
            _longDateTimeFormatWithMillisecond = longDateTimeFormatWithMillisecond;
            _exportPath = exportPath;
            _heightInFeet = heigthInFeet;
        }

        /// <summary>
        /// Writes the document properties and the top block of the report, then returns the row
        /// after it. The block holds name, software version, device serial and firmware, probe
        /// serial, model and frequencies. In template layout the passed row is ignored and writing
        /// starts at row 8, column 2; otherwise it starts at the passed row in column 1.
        /// probeSerial is handed back for the feature checks in the body writers.
        /// </summary>
        int exportHeader(ListViewItem item, out int column, int ligne, out string probeSerial)
        {
            string probeModel;

            SLStyle styleBold = sl.CreateStyle();
            styleBold.Font.Bold = true;

            sl.DocumentProperties.Creator = Settings.Default.SMP2 + " Reader Software";
            sl.DocumentProperties.ContentStatus = "";
            sl.DocumentProperties.Title = "";
            sl.DocumentProperties.Description = Settings.Default.SMP2 + " export";

            // In template layout the target sheet already exists (copied or renamed earlier) and
            // is only selected. In plain layout the current sheet is renamed to the Report value.
            if (Settings.Default.ExportWithTemplate)
            {
                sl.SelectWorksheet(Report);
            }
            else
            {
                sl.RenameWorksheet(sl.GetCurrentWorksheetName(), Report);
            }

            /*HEADER*/
            if (Settings.Default.ExportWithTemplate)
            {
                ligne = 8;
                column = 2;
            }
            else
            {
                // Plain layout sets width 22 for the label column and 20 for the value column.
                column = 1;
                sl.SetColumnWidth(column, 22);
                sl.SetColumnWidth(column + 1, 20);
            }

            // The probe serial comes from the list view column keyed "probe", so the column's
            // display order does not matter.
            probeSerial = item.SubItems[item.ListView.Columns.IndexOfKey("probe")].Text;
            // The commercial name is looked up from the probe type encoded in the serial, over the
            // whole probe version range.
            probeModel = ProbeSpecs.Probes.GetCommercialName(ProbeSpecs.Probes.getTypeFromSerial(probeSerial), 
                                                            ProbeSpecs.ProbeNumbering.Id.PROBE_VERSION_1, 
                                                            ProbeSpecs.ProbeNumbering.Id.PROBE_VERSION_LAST);

            if (Settings.Default.ExportWithTemplate)
            {
                // Template layout adds a title row followed by an empty row.
                sl.SetCellValue(ligne++, column, Resources.Measurement_information);
                ligne++;
            }

            string name = item.SubItems[item.ListView.Columns.IndexOfKey("name")].Text;
            // Without a name the row is left empty rather than dropped, so the rows below keep the
            // same positions either way.
            if (name != "")
            {
                sl.SetCellValue(ligne, column, Resources.Measurement_name);
                sl.SetCellValue(ligne++, column + 1, name);
            }
            else ligne++;

            sl.SetCellValue(ligne, column, Resources.Software_version);
            sl.SetCellValue(ligne++, column + 1, Application.ProductVersion);

            sl.SetCellValue(ligne, column, string.Format(Resources.SMP2_serial, _model));
            sl.SetCellValue(ligne, column + 1, _serial);
            // Template layout bolds the key values: the device serial here and the probe serial
            // below.
            if (Settings.Default.ExportWithTemplate)
            {
                sl.SetCellStyle(ligne, column + 1, styleBold);
            }
            ligne++;

            sl.SetCellValue(ligne, column, string.Format(Resources.SMP2_firmware, _model));
            sl.SetCellValue(ligne++, column + 1, _fimrwareVersion);

            sl.SetCellValue(ligne, column, Resources.Probe_serial);
            sl.SetCellValue(ligne, column + 1, probeSerial);
            if (Settings.Default.ExportWithTemplate)
            {
                sl.SetCellStyle(ligne, column + 1, styleBold);
            }
            ligne++;

            sl.SetCellValue(ligne, column, Resources.Probe_model);
            sl.SetCellValue(ligne, column + 1, probeModel);
            ligne++;

            sl.SetCellValue(ligne, column, Resources.Probe_frequencies);
            // The frequency description combines the serial with the probe version and class
            // stored on the item's tag, each cast to the probe numbering enum.
            sl.SetCellValue(ligne++, column + 1, ProbeSpecs.Probes.GetFrequencyDescription(probeSerial, (ProbeSpecs.ProbeNumbering.Id)((infoListViewMeasurement)item.Tag).probeVersion, (ProbeSpecs.ProbeNumbering.Id)((infoListViewMeasurement)item.Tag).probeClass));
            return ligne;
        }

        /// <summary>
        /// Opens the workbook for the multi-measurement flow. It uses the custom template when one
        /// is set, exists and loads, and otherwise the bundled Template_SMP2.xlsx in the
        /// application's template folder. Any exception while loading the custom file falls back to
        /// the bundled one; a failure on the bundled file is not caught.
        /// </summary>
        public void initializeDocumentWithFormat()
        {
            if (Settings.Default.ExportTemplatePath != "")
            {
                if (File.Exists(Settings.Default.ExportTemplatePath))
                {
                    try {
                        sl = new SpreadsheetLight.SLDocument(Settings.Default.ExportTemplatePath);
                    }
                    catch 
                    {
                        sl = new SpreadsheetLight.SLDocument(Application.StartupPath + "/template/Template_SMP2.xlsx");
                    }
                }
                else
                {
                    sl = new SpreadsheetLight.SLDocument(Application.StartupPath + "/template/Template_SMP2.xlsx");
                }
            }
            else
            {
                sl = new SpreadsheetLight.SLDocument(Application.StartupPath + "/template/Template_SMP2.xlsx");
            }

            // The first sheet must be named Report, because exportAddMeasurementToExport copies it
            // by that name for every item and exportFinalize renames it.
            if (sl.GetCurrentWorksheetName() != _report)
            {
                sl.RenameWorksheet(sl.GetCurrentWorksheetName(), _report);
            }
        }

        /// <summary>
        /// Adds one measurement as a new tab of the workbook opened by initializeDocumentWithFormat
        /// and records its summary row. The tab is a copy of the Report template sheet, named from
        /// the item's date and name, so the template sheet must still exist. exportFinalize must
        /// come after the last call.
        /// </summary>
        public void exportAddMeasurementToExport(ListViewItem item, DataTable SampleTable, DataTable snapshots)
        {
            string latitude = "";
            string longitude = "";
            string height = "";

            _SampleTable = SampleTable;
            _snapshots = snapshots;

            // From here on Report holds the tab name, which every later select of Report resolves
            // to.
            Report = getTabName(item);
            // A NaN latitude marks a measurement without a position; then latitude, longitude and
            // height stay empty in the summary.
            if (!double.IsNaN(((infoListViewMeasurement)item.Tag).latitude))
            {
                // The GPS_format setting is appended to the gla/glo format string passed to
                // GPSFormatProvider, the same string setHeaderGPS builds for the header.
                latitude = String.Format(new GPSFormatProvider(), "{0:gla" + Settings.Default.GPS_format + "}", ((infoListViewMeasurement)item.Tag).latitude);
                longitude = String.Format(new GPSFormatProvider(), "{0:glo" + Settings.Default.GPS_format + "}", ((infoListViewMeasurement)item.Tag).longitude);
                height = ((infoListViewMeasurement)item.Tag).height.ToString();
            }


            // The value field (index 4) starts as the last average converted from the default
            // unit, and the description (index 6) starts empty. Both are replaced below, or in
            // exportBodyFrequency, depending on which value is the item's main one.
            measurementList.Add(new string[] {item.SubItems[item.ListView.Columns.IndexOfKey("date_time")].Text,
                                              item.SubItems[item.ListView.Columns.IndexOfKey("name")].Text,
                                              item.SubItems[item.ListView.Columns.IndexOfKey("probe")].Text,
                                              item.SubItems[item.ListView.Columns.IndexOfKey("samples")].Text,
                                              FieldUnits.convertFieldFromDefaultUnit(((infoListViewMeasurement)item.Tag).lastAvg, FieldUnits.Units.default_dou_field).ToString(),
                                              item.SubItems[item.ListView.Columns.IndexOfKey("units")].Text,
                                              "",
                                              latitude,
                                              longitude,
                                              height});

            // The template sheet named _report is duplicated under the tab name and then selected.
            // The "temp" sheet exists only for the span of this copy.
            sl.AddWorksheet("temp");
            sl.CopyWorksheet(_report, Report);
            sl.SelectWorksheet(Report);
            sl.DeleteWorksheet("temp");

            // Must run before the body writer, because both the date cells and the time axis
            // format come from styleDateTime.
            setCurrentTimeFormat(item);

            // Only the three data types below get a body and a description. Any other type still
            // gets screenshots and the print area, but its summary description stays empty.
            switch (infoListViewMeasurement.getMeasDataType(item))
            {
                case Probes.DataType.FREQUENCY_FILTERED:
                case Probes.DataType.FREQUENCY_RAW:
                    if (infoListViewMeasurement.getMeasSamplingMode(item) == Probes.SamplingMode.SPATIAL)
                    {
                        exportBodySpatial(item); measurementList.Last()[6] = Resources.Spatial_average;
                    }
                    else
                    {
                        exportBodyTemporal(item); measurementList.Last()[6] = Resources.Last_average;
                        // Fast RMS and peak measurements show the stored maximum in the summary
                        // instead of the last average. fastRMS is tested first, so it decides the
                        // description when both apply.
                        if (((infoListViewMeasurement)item.Tag).fastRMS)
                        {
                            measurementList.Last()[4] = ((infoListViewMeasurement)item.Tag).max.ToString();
                            measurementList.Last()[6] = Resources.Max_fast_RMS;
                        }
                        else if (infoListViewMeasurement.isPeakValuePrincipalValue(item))
                        {
                            measurementList.Last()[4] = ((infoListViewMeasurement)item.Tag).max.ToString();
                            measurementList.Last()[6] = Resources.Maximum_Peak;
                        }
                    }
                    break;
                case Probes.DataType.SPECTRUM_FILTERED:
                    // exportBodyFrequency may already have replaced index 4 with the FFT peak or
                    // RMS value. Here only the description is set, tested in the order DC, peak,
                    // then RMS.
                    exportBodyFrequency(item);
                    if (infoListViewMeasurement.isDCValuePrincipalValue(item))
                    {
                        measurementList.Last()[6] = Resources.DC_value;
                    }
                    else if (infoListViewMeasurement.isPeakValuePrincipalValue(item))
                    {
                        measurementList.Last()[6] = Resources.Total_Peak_value;
                    }
                    else
                    {
                        measurementList.Last()[6] = Resources.Total_RMS_value;
                    }
                    break;
            }

            exportScreenShots(item);
            // The print area A1:L68 is added to whichever sheet is selected at this point.
            sl.AddToPrintArea("A1", "L68");
        }

        /// <summary>
        /// Chooses the date format for this item and converts it to an Excel format code. A logging
        /// interval of exactly 0.5 s is the only case that selects the millisecond format.
        /// </summary>
        private void setCurrentTimeFormat(ListViewItem item)
        {
            styleDateTime = sl.CreateStyle();
            _currentDateFormat = _longDateTimeFormat;
            if (((infoListViewMeasurement)item.Tag).log_interval_second == 0.5)
            {
                _currentDateFormat = _longDateTimeFormatWithMillisecond;
            }

            // .NET writes tenths of a second as the culture's decimal separator followed by f,
            // while the Excel code needs ".0". With a comma separator, "HH:mm:ss,f" becomes
            // "HH:mm:ss.0", and the .NET "tt" designator becomes Excel's "AM/PM".
            string windowsFormat = _currentDateFormat.Replace(Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator + "f",".0");
            styleDateTime.FormatCode = windowsFormat.Replace("tt", "AM/PM");
        }

        /// <summary>
        /// Export the item from listviewcontrol
        /// put the npm file and all screenshot into xlsx file 
        /// </summary>
        /// <param name="item">listviewitem from the measurmentlist</param>
        public void exportMeasurement(ListViewItem item, DataTable SampleTable, DataTable snapshots)
        {
            // Single-file flow: stores the tables for the body writers, opens a new workbook,
            // writes one body, saves under _exportPath, then patches the charts. The summary row
            // added here has seven fields and is read only if exportFinalize is later called on
            // this instance.
            _SampleTable = SampleTable;
            _snapshots = snapshots;

            measurementList.Add(new string[] {item.SubItems[item.ListView.Columns.IndexOfKey("date_time")].Text,
                                              item.SubItems[item.ListView.Columns.IndexOfKey("name")].Text,
                                              item.SubItems[item.ListView.Columns.IndexOfKey("probe")].Text,
                                              item.SubItems[item.ListView.Columns.IndexOfKey("samples")].Text,
                                              FieldUnits.convertFieldFromDefaultUnit(((infoListViewMeasurement)item.Tag).lastAvg, FieldUnits.Units.default_dou_field).ToString(),
                                              item.SubItems[item.ListView.Columns.IndexOfKey("units")].Text,
                                              ""});

            // Template layout loads the custom or bundled template as initializeDocumentWithFormat
            // does. Plain layout starts from an empty workbook whose default sheet exportHeader
            // renames to Report.
            if (Settings.Default.ExportWithTemplate)
            {
                if (Settings.Default.ExportTemplatePath != "")
                {
                    if (File.Exists(Settings.Default.ExportTemplatePath))
                    {
                        try
                        {
                            sl = new SpreadsheetLight.SLDocument(Settings.Default.ExportTemplatePath);
                        }
                        catch
                        {
                            sl = new SpreadsheetLight.SLDocument(Application.StartupPath + "/template/Template_SMP2.xlsx");
                        }
                    }
                    else
                    {
                        sl = new SpreadsheetLight.SLDocument(Application.StartupPath + "/template/Template_SMP2.xlsx");
                    }
                }
                else
                {
                    sl = new SpreadsheetLight.SLDocument(Application.StartupPath + "/template/Template_SMP2.xlsx");
                }
                if (sl.GetCurrentWorksheetName() != _report)
                {
                    sl.RenameWorksheet(sl.GetCurrentWorksheetName(), _report);
                }
            }
            else
            {
                sl = new SLDocument();
            }

            setCurrentTimeFormat(item);

            // Unlike the multi-export switch, no summary description is filled in here. Any other
            // data type yields a file without a body.
            switch (infoListViewMeasurement.getMeasDataType(item))
            {
                case Probes.DataType.FREQUENCY_FILTERED:
                case Probes.DataType.FREQUENCY_RAW:
                    if (infoListViewMeasurement.getMeasSamplingMode(item) == Probes.SamplingMode.SPATIAL)
                    {
                        exportBodySpatial(item);
                    }
                    else
                    {
                        exportBodyTemporal(item);
                    }
                    break;
                case Probes.DataType.SPECTRUM_FILTERED:
                    exportBodyFrequency(item);
                    break;
            }

            exportScreenShots(item);

            // The save must come before the gap patch, which reopens the saved file as a zip and
            // is skipped when saving failed.
            exportSaveFile(item);
            SetChartsToPaintEmptyCellsAsGaps(item);
        }

        /// <summary>
        /// Writes a time-based measurement: header rows, a data table with one row per sample, a
        /// scatter chart over the date and value columns, an optional map and the far-field
        /// footnote. _SampleTable must hold at least one row, because the final date is read from
        /// its last row.
        /// </summary>
        private void exportBodyTemporal(ListViewItem item)
        {
            string probeSerial;
            int line = 1,
                column = 1,
                i = 0;

            line = exportHeader(item, out column, line, out probeSerial);

            line = setHeaderInitTime(item, line, column);

            DateTime endDate = (DateTime)_SampleTable.Rows[_SampleTable.Rows.Count - 1]["date"];
            sl.SetCellValue(line, column, Resources.Final_date);
            sl.SetCellValue(line++, column + 1, endDate.ToString(_currentDateFormat));

            // Duration from the tag's start time, not the max-hold-adjusted one shown above, to
            // the last sample, printed in the general "g" format: 1 h 2 min 3 s gives "1:02:03".
            TimeSpan deltaTime = endDate - ((infoListViewMeasurement)item.Tag).init_time;
            sl.SetCellValue(line, column, Resources.Measurement_time);
            sl.SetCellValue(line++, column + 1, (deltaTime).ToString("g"));

            if (((infoListViewMeasurement)item.Tag).fastRMS)
            {
                sl.SetCellValue(line, column, Resources.Max_fast_RMS);
                sl.SetCellValue(line++, column + 1, Resources.yes);
            }
            // Template layout leaves an empty row between groups, here and again before the units
            // row.
            if (Settings.Default.ExportWithTemplate) line++;

            if (infoListViewMeasurement.getMeasDataType(item) == Probes.DataType.FREQUENCY_RAW)
            {
                sl.SetCellValue(line, column, Resources.Frequency_measured);
                sl.SetCellValue(line++, column + 1, item.SubItems[item.ListView.Columns.IndexOfKey("frequencies")].Text);
            }

            // Averaging settings are left out when the peak is the main value, which matches the
            // later skip of the average row.
            if (!infoListViewMeasurement.isPeakValuePrincipalValue(item))
            {
                sl.SetCellValue(line, column, Resources.Average_interval);
                sl.SetCellValue(line++, column + 1, string.Format(new TimeNumberFormatProvider(), "{0:t}", ((infoListViewMeasurement)item.Tag).avg_interval_sec));

                sl.SetCellValue(line, column, Resources.Average_type);
                if (((infoListViewMeasurement)item.Tag).avg_type == ProbeSpecs.Probes.AvgType.SLIDING)
                {
                    sl.SetCellValue(line++, column + 1, Resources.sliding);
                }
                else
                {
                    sl.SetCellValue(line++, column + 1, Resources.fixed_window);
                }
            }

            // The filter row appears only for probes with the filter feature. A DC field shows
            // "DC" instead of a frequency.
            if (ProbeFeatures.hasFeatureFilter(probeSerial, ProbeNumbering.Id.PROBE_VERSION_LAST, ProbeNumbering.Id.PROBE_VERSION_LAST))
            {
                sl.SetCellValue(line, column, Resources.Filter);
                if (((infoListViewMeasurement)item.Tag).fieldType == EmData.Filtering.DC_FIELD)
                {
                    sl.SetCellValue(line++, column + 1, "DC");
                }
                else
                {
                    sl.SetCellValue(line++, column + 1, string.Format(new FrequencyFormatProvider(), "{0:f}", ((infoListViewMeasurement)item.Tag).filter));
                }
            }

            // Each helper writes its rows, or none, and returns the next free row, so the order of
            // these calls is the row order.
            line = setHeaderLimit(item, line, column);
            if (Settings.Default.ExportWithTemplate) line++;
            line = setHeaderUnit(item, line, column);

            if (!infoListViewMeasurement.isPeakValuePrincipalValue(item))
            {
                line = setHeaderAvgValue(item, line, column, Resources.Last_average);
            }

            line = setHeaderMaxValue(item, line, column);
            line = setHeaderMinValue(item, line, column);

            // In template layout the GPS block and the map start no higher than row 30.
            if (Settings.Default.ExportWithTemplate)
            {
                line = Math.Max(line, _mapWithTemplatePosition);
            }
            // Captured before the GPS rows, so the map starts at the same row as the GPS block.
            int mapPosition = line;

            line = setHeaderGPS(item, line, column);

            // The plain-layout data table starts one row after the header. In the template layout
            // the data always starts at the fixed data row, on the report sheet.
            int graphendnumRows = line = line + 1;
            if (Settings.Default.ExportWithTemplate)
            {
                line = _lineMeasurementDataIfFormatedExcel;
            }

            // The table always starts in column 1, even in template layout where the header used
            // column 2.
            column = 1;

            /*set body /titles*/
            foreach (DataColumn dc in _SampleTable.Columns)
            {
                // Read-only columns and the unit column get no title. Each title is the resource
                // string named after the column, or the column name when no such resource exists.
                if (!dc.ReadOnly && dc.ColumnName != "unit")
                {
                    string ColumnTitle = Resources.ResourceManager.GetString(dc.ToString());

                    // Fast RMS tables relabel the total and its maximum, and show px, py and pz as
                    // plain x, y and z.
                    if (((infoListViewMeasurement)item.Tag).fastRMS)
                    {
                        switch (dc.ColumnName)
                        {
                            case "t": ColumnTitle = "RMS"; break;
                            case "t_p": ColumnTitle = Resources.Max_fast_RMS; break;
                            case "px": ColumnTitle = "x"; break;
                            case "py": ColumnTitle = "y"; break;
                            case "pz": ColumnTitle = "z"; break;
                        }
                        
                    }

                    if (((infoListViewMeasurement)item.Tag).fieldType == EmData.Filtering.DC_FIELD && dc.ColumnName == "t") // only if it is 0 Hz
                    {
                        ColumnTitle = Resources.DC_field;
                    }

                    if (ColumnTitle != null)
                    {
                        sl.SetCellValue(line, column++, ColumnTitle);
                    }
                    else
                    {
                        sl.SetCellValue(line, column++, dc.ToString());
                    }
                }
            }
            // One column past the next free column, so an empty column separates the table from
            // the chart and map in plain layout. Six titles leave column 7 empty and give 8.
            int graphstartnumRows = column + 1;
            line++;

            /*set data*/
            for (i = 0; i < _SampleTable.Rows.Count; i++)
            {
                column = 1;
                // Cells are placed by column name. Names not listed fall to default, which neither
                // writes nor advances the column, so values stay under their titles only if every
                // titled column has a case here.
                foreach (DataColumn dc in _SampleTable.Columns)
                {
                    switch (dc.ColumnName)
                    {
                        case "id":
                            // These are direct casts: id must hold an int and date a DateTime, or
                            // the cast throws.
                            sl.SetCellValue(line, column, (int)_SampleTable.Rows[i][dc]);
                            column++;
                            break;
                        case "date":
                            sl.SetCellValue(line, column, (DateTime)_SampleTable.Rows[i][dc]);
                            sl.SetCellStyle(line, column, styleDateTime);
                            column++;
                            break;
                        case "t":
                        case "x":
                        case "y":
                        case "z":
                        case "t_avg":
                        case "t_p":
                        case "px":
                        case "py":
                        case "pz":
                        case "h":
                        case "pdop":
                            // A DBNull value leaves the cell blank but still advances the column,
                            // so later values in the row stay under their titles.
                            if (_SampleTable.Rows[i][dc] is DBNull) { column++; break; }
                            double tmp = (double)_SampleTable.Rows[i][dc];
                            sl.SetCellValue(line, column, tmp);
                            column++;
                            break;
                        // With GPS_format "1" the value comes from the companion column named
                        // after this one plus "Double"; otherwise the column's own text is used.
                        // Both are written as text.
                        case "la":
                        case "lo":
                            if (Settings.Default.GPS_format == "1")
                            {
                                sl.SetCellValue(line, column, _SampleTable.Rows[i][dc + "Double"].ToString());
                            }
                            else
                            {
                                sl.SetCellValue(line, column, _SampleTable.Rows[i][dc].ToString());
                            }
                            column++;
                            break;
                        default:
                            break;
                    }
                }
                line++;
            }

            // The chart spans column 2 through 2 + numNumberField: columns 2 to 4 normally, or 2
            // to 3 when the peak is the main value.
            int numNumberField = 2;

            if (infoListViewMeasurement.isPeakValuePrincipalValue(item))
            {
                numNumberField = 1;
            }

            int finalnumRows = 0;
            if (Settings.Default.ExportWithTemplate)
            {
                // Template chart: the data range is rows 80 to 80 + row count on the Data sheet,
                // with titles included, so 100 samples give rows 80 to 180. It is placed on the
                // report at row 42 or one row below the header block, whichever is lower.
                int gPosition = Math.Max(graphendnumRows + 1, _graphWithTemplatePosition);
                finalnumRows = exportGraph(item, _lineMeasurementDataIfFormatedExcel, 2, i + _lineMeasurementDataIfFormatedExcel, 2 + numNumberField, gPosition, 1, Data);
            }
            else
            {
                // Plain chart: the range runs from the title row to the last data row on the
                // report itself. The chart is drawn two rows below the title row, to the right of
                // the table.
                finalnumRows = exportGraph(item, graphendnumRows, 2, i + graphendnumRows, 2 + numNumberField, graphendnumRows + 2, graphstartnumRows, Report);
            }
            // finalnumRows is the row under the chart (Top + 25), or Top itself when charts are
            // disabled, so the footnote follows the chart when there is one.
            if (valueAmCalculated)
            {
                sl.SetCellValue(finalnumRows + 1, 2, "*  " + Resources.Calculated_data_only_valid_in_far_field);
            }
            // Template map: 180 px square in column 1 from mapPosition. Plain map: 300 px square
            // on row 1, to the right of the table.
            if (Settings.Default.exportMapInExcel)
            {
                if (Settings.Default.ExportWithTemplate)
                {
                    exportMap(mapPosition, 1, _mapWithTemplateSize, _mapWithTemplateSize, item);
                }
                else
                {
                    exportMap(1, graphstartnumRows, 300, 300, item);
                }
            }
            // Selects the sheet named by the Report resource string, a value separate from the
            // Report field.
            sl.SelectWorksheet(Resources.Report);
        }

        /// <summary>
        /// Writes a spatial measurement the way exportBodyTemporal does. The header carries the
        /// point count and time per point instead of an end date, and the chart is a column chart
        /// over the first two table columns.
        /// </summary>
        private void exportBodySpatial(ListViewItem item)
        {
            string probeSerial;
            int line = 1,
                column = 1;

            line = exportHeader(item, out column, line, out probeSerial);

            line = setHeaderInitTime(item, line, column);
            if (Settings.Default.ExportWithTemplate) line++;

            if (infoListViewMeasurement.getMeasDataType(item) == Probes.DataType.FREQUENCY_RAW)
            {
                sl.SetCellValue(line, column, Resources.Frequency_measured);
                sl.SetCellValue(line++, column + 1, item.SubItems[item.ListView.Columns.IndexOfKey("frequencies")].Text);
            }

            sl.SetCellValue(line, column, Resources.Spatial_average);
            // The spatial average row shows the sample count with a " pts" suffix, so 12 samples
            // give "12 pts".
            sl.SetCellValue(line++, column + 1, ((infoListViewMeasurement)item.Tag).samples.ToString() + " pts");

            sl.SetCellValue(line, column, Resources.Time_per_point);
            sl.SetCellValue(line++, column + 1, string.Format(new TimeNumberFormatProvider(), "{0:t}", ((infoListViewMeasurement)item.Tag).avg_interval_sec));

            // Unlike the temporal header, the filter is always written as a frequency here, with
            // no DC case.
            if (ProbeFeatures.hasFeatureFilter(probeSerial, ProbeNumbering.Id.PROBE_VERSION_LAST, ProbeNumbering.Id.PROBE_VERSION_LAST))
            {
                sl.SetCellValue(line, column, Resources.Filter);
                sl.SetCellValue(line++, column + 1, string.Format(new FrequencyFormatProvider(), "{0:f}", ((infoListViewMeasurement)item.Tag).filter));
            }

            line = setHeaderLimit(item, line, column);

            if (Settings.Default.ExportWithTemplate) line++;
            line = setHeaderUnit(item, line, column);
            line = setHeaderAvgValue(item, line, column, Resources.Spatial_average);
            line = setHeaderMaxValue(item, line, column);
            line = setHeaderMinValue(item, line, column);

            if (Settings.Default.ExportWithTemplate)
            {
                line = Math.Max(line, _mapWithTemplatePosition);
            }
            int mapPosition = line;

            line = setHeaderGPS(item, line, column);

            // graphendnumRows keeps the row after the header block while line moves one further.
            // In plain layout the titles therefore sit at graphendnumRows + 1, which is where the
            // chart range begins below.
            int graphendnumRows = line++;
            if (Settings.Default.ExportWithTemplate)
            {
                line = _lineMeasurementDataIfFormatedExcel;
            }
            
            column = 1;

            /*set body /titles*/
            foreach (DataColumn dc in _SampleTable.Columns)
            {
                if (!dc.ReadOnly && dc.ColumnName != "unit")
                {
                    string ColumnTitle = Resources.ResourceManager.GetString(dc.ToString());

                    if (ColumnTitle != null)
                    {
                        sl.SetCellValue(line, column++, ColumnTitle);
                    }
                    else
                    {
                        sl.SetCellValue(line, column++, dc.ToString());
                    }
                }
            }
            int graphstartnumRows = column + 1;
            line++;

            /*set data*/
            int i;
            for (i = 0; i < _SampleTable.Rows.Count; i++)
            {
                column = 1;
                foreach (DataColumn dc in _SampleTable.Columns)
                {
                    // Same placement rule as the temporal table, with the integer point index in
                    // place of id and date.
                    switch (dc.ColumnName)
                    {
                        case "point":
                            sl.SetCellValue(line, column, (int)_SampleTable.Rows[i][dc]);
                            column++;
                            break;
                        case "t":
                        case "x":
                        case "y":
                        case "z":
                        case "t_avg":
                        case "t_p":
                        case "px":
                        case "py":
                        case "pz":
                        case "h":
                        case "pdop":
                            if (_SampleTable.Rows[i][dc] is DBNull) { column++; break; }
                            double tmp = (double)_SampleTable.Rows[i][dc];
                            sl.SetCellValue(line, column, tmp);
                            column++;
                            break;
                        case "la":
                        case "lo":
                            if (Settings.Default.GPS_format == "1")
                            {
                                sl.SetCellValue(line, column, _SampleTable.Rows[i][dc + "Double"].ToString());
                            }
                            else
                            {
                                sl.SetCellValue(line, column, _SampleTable.Rows[i][dc].ToString());
                            }
                            column++;
                            break;
                        default:
                            break;
                    }
                }
                line++;
            }

            // The column chart covers columns 1 to 2: the point index and the first value column
            // after it.
            int numNumberField = 1;
            int finalnumRows = 0;
            if (Settings.Default.ExportWithTemplate)
            {
                int gPosition = Math.Max(graphendnumRows + 1, _graphWithTemplatePosition);
                // Template: the range is rows 80 to 80 + point count on the Data sheet, drawn on
                // the report at row 42 or lower. Plain: the range runs from the title row
                // (graphendnumRows + 1) to the last point row.
                finalnumRows = exportGraphSpatial(item, _lineMeasurementDataIfFormatedExcel, 1, i + _lineMeasurementDataIfFormatedExcel, 1 + numNumberField, gPosition, 1, Data);
            }
            else
            {
                finalnumRows = exportGraphSpatial(item, graphendnumRows + 1, 1, i + graphendnumRows + 1, 1 + numNumberField, graphendnumRows + 2, graphstartnumRows, Report);
            }
            if (valueAmCalculated)
            {
                sl.SetCellValue(finalnumRows + 1, 2, "*  " + Resources.Calculated_data_only_valid_in_far_field);
            }
            if (Settings.Default.exportMapInExcel)
            {
                if (Settings.Default.ExportWithTemplate)
                {
                    exportMap(mapPosition, 1, _mapWithTemplateSize, _mapWithTemplateSize, item);
                }
                else
                {
                    exportMap(1, graphstartnumRows, 300, 300, item);
                }
            }
            sl.SelectWorksheet(Resources.Report);
        }

        /// <summary>
        /// Writes the average row with the last average converted from the default unit, then
        /// returns the next row. With a template and a far-field probe, columns +2 and +3 get the
        /// same value in the two other units that setHeaderUnit labels, so the cases of both
        /// switches must stay in step.
        /// </summary>
        private int setHeaderAvgValue(ListViewItem item, int line, int column, string description)
        {
            SLStyle styleBold = sl.CreateStyle();
            styleBold.Font.Bold = true;

            sl.SetCellValue(line, column, description);
            sl.SetCellValue(line, column + 1, FieldUnits.convertFieldFromDefaultUnit(((infoListViewMeasurement)item.Tag).lastAvg, FieldUnits.Units.default_dou_field));
            if (Settings.Default.ExportWithTemplate)
            {
                sl.SetCellStyle(line, column + 1, styleBold);
            }

            // Units not listed in the switch get no derived columns.
            if (Settings.Default.ExportWithTemplate && ProbeFeatures.hasFeatureFarField(((infoListViewMeasurement)item.Tag).probeType))
            {
                switch (((infoListViewMeasurement)item.Tag).units)
                {
                    case FieldUnits.Units.V_m:
                        sl.SetCellValue(line, column + 2, FieldUnits.convertFieldFromDefaultUnit(((infoListViewMeasurement)item.Tag).lastAvg, FieldUnits.Units.W_m2));
                        sl.SetCellValue(line, column + 3, FieldUnits.convertFieldFromDefaultUnit(((infoListViewMeasurement)item.Tag).lastAvg, FieldUnits.Units.uT));
                        break;
                    case FieldUnits.Units.uT:
                        sl.SetCellValue(line, column + 2, FieldUnits.convertFieldFromDefaultUnit(FieldUnits.convertFieldToVmorUt(((infoListViewMeasurement)item.Tag).lastAvg, FieldUnits.Units.uT), FieldUnits.Units.V_m));
                        sl.SetCellValue(line, column + 3, FieldUnits.convertFieldFromDefaultUnit(FieldUnits.convertFieldToVmorUt(((infoListViewMeasurement)item.Tag).lastAvg, FieldUnits.Units.uT), FieldUnits.Units.W_m2));
                        break;
                    case FieldUnits.Units.W_m2:
                    case FieldUnits.Units.A_m:
                    case FieldUnits.Units.uA:
                        sl.SetCellValue(line, column + 2, FieldUnits.convertFieldFromDefaultUnit(FieldUnits.convertFieldToVmorUt(((infoListViewMeasurement)item.Tag).lastAvg, ((infoListViewMeasurement)item.Tag).units), FieldUnits.Units.V_m));
                        sl.SetCellValue(line, column + 3, FieldUnits.convertFieldFromDefaultUnit(FieldUnits.convertFieldToVmorUt(((infoListViewMeasurement)item.Tag).lastAvg, ((infoListViewMeasurement)item.Tag).units), FieldUnits.Units.uT));
                        break;
                }
            }

            return ++line;
        }

        private int setHeaderMinValue(ListViewItem item, int line, int column)
        {
            // double.MaxValue is the "no minimum" marker: then no row is written and the same row
            // is returned.
            if (((infoListViewMeasurement)item.Tag).min != double.MaxValue)
            {
                sl.SetCellValue(line, column, Resources.Minimum);
                sl.SetCellValue(line, column + 1, ((infoListViewMeasurement)item.Tag).min);

                if (Settings.Default.ExportWithTemplate && ProbeFeatures.hasFeatureFarField(((infoListViewMeasurement)item.Tag).probeType))
                {
                    switch (((infoListViewMeasurement)item.Tag).units)
                    {
                        case FieldUnits.Units.V_m:
                            sl.SetCellValue(line, column + 2, FieldUnits.convertFieldFromDefaultUnit(((infoListViewMeasurement)item.Tag).min, FieldUnits.Units.W_m2));
                            sl.SetCellValue(line, column + 3, FieldUnits.convertFieldFromDefaultUnit(((infoListViewMeasurement)item.Tag).min, FieldUnits.Units.uT));
                            break;
                        case FieldUnits.Units.uT:
                            sl.SetCellValue(line, column + 2, FieldUnits.convertFieldFromDefaultUnit(FieldUnits.convertFieldToVmorUt(((infoListViewMeasurement)item.Tag).min, FieldUnits.Units.uT), FieldUnits.Units.V_m));
                            sl.SetCellValue(line, column + 3, FieldUnits.convertFieldFromDefaultUnit(FieldUnits.convertFieldToVmorUt(((infoListViewMeasurement)item.Tag).min, FieldUnits.Units.uT), FieldUnits.Units.W_m2));
                            break;
                        case FieldUnits.Units.W_m2:
                        case FieldUnits.Units.A_m:
                        case FieldUnits.Units.uA:
                            sl.SetCellValue(line, column + 2, FieldUnits.convertFieldFromDefaultUnit(FieldUnits.convertFieldToVmorUt(((infoListViewMeasurement)item.Tag).min, ((infoListViewMeasurement)item.Tag).units), FieldUnits.Units.V_m));
                            sl.SetCellValue(line, column + 3, FieldUnits.convertFieldFromDefaultUnit(FieldUnits.convertFieldToVmorUt(((infoListViewMeasurement)item.Tag).min, ((infoListViewMeasurement)item.Tag).units), FieldUnits.Units.uT));
                            break;
                    }
                }

                line++;
            }
            return line;
        }

        /// <summary>
        /// Start time shown in the header. With max hold on, it is moved back by the hold length,
        /// so a start at t with a 10 s hold shows t − 10 s.
        /// </summary>
        private int setHeaderInitTime(ListViewItem item, int line, int column)
        {
            DateTime init_time;

            if (((infoListViewMeasurement)item.Tag).maxHold.enabled)
            {
                init_time = ((infoListViewMeasurement)item.Tag).init_time.AddSeconds(-((infoListViewMeasurement)item.Tag).maxHold._max_hold_len_s);
            }
            else
            {
                init_time = ((infoListViewMeasurement)item.Tag).init_time;
            }

            sl.SetCellValue(line, column, Resources.Initial_date);
            sl.SetCellValue(line++, column + 1, init_time.ToString(_currentDateFormat));

            return line;
        }

        /// <summary>
        /// When latitude is not NaN, writes the position block and returns the next row; otherwise
        /// it writes nothing. Template layout skips two rows and then stacks bold labels over
        /// values in the value column, eight rows in all. Plain layout uses three label/value rows.
        /// </summary>
        private int setHeaderGPS(ListViewItem item, int line, int column)
        {
            SLStyle styleBold = sl.CreateStyle();
            styleBold.Font.Bold = true;
            if (!double.IsNaN(((infoListViewMeasurement)item.Tag).latitude))
            {
                string latitude = String.Format(new GPSFormatProvider(), "{0:gla" + Settings.Default.GPS_format + "}", ((infoListViewMeasurement)item.Tag).latitude);
                string longitude = String.Format(new GPSFormatProvider(), "{0:glo" + Settings.Default.GPS_format + "}", ((infoListViewMeasurement)item.Tag).longitude);

                if (Settings.Default.ExportWithTemplate)
                {
                    line += 2;
                    sl.SetCellValue(line, column + 1, Resources.Latitude);
                    sl.SetCellStyle(line++, column + 1, styleBold);
                    sl.SetCellValue(line++, column + 1, latitude);
                    sl.SetCellValue(line, column + 1, Resources.Longitude);
                    sl.SetCellStyle(line++, column + 1, styleBold);
                    sl.SetCellValue(line++, column + 1, longitude);
                    // Only the label carries the unit; the height value is written as stored, with
                    // no conversion here.
                    if (_heightInFeet)
                    {
                        sl.SetCellValue(line, column + 1, Resources.Height + " (ft)");
                    }
                    else
                    {
                        sl.SetCellValue(line, column + 1, Resources.Height + " (m)");
                    }
                    sl.SetCellStyle(line++, column + 1, styleBold);
                    sl.SetCellValue(line++, column + 1, ((infoListViewMeasurement)item.Tag).height.ToString());
                }
                else
                {
                    sl.SetCellValue(line, column, Resources.Latitude);
                    sl.SetCellValue(line++, column + 1, latitude);
                    sl.SetCellValue(line, column, Resources.Longitude);
                    sl.SetCellValue(line++, column + 1, longitude);
                    if (_heightInFeet)
                    {
                        sl.SetCellValue(line, column, Resources.Height + " (ft)");
                    }
                    else
                    {
                        sl.SetCellValue(line, column, Resources.Height + " (m)");
                    }
                    sl.SetCellValue(line++, column + 1, ((infoListViewMeasurement)item.Tag).height.ToString());
                }
            }

            return line;
        }

        private int setHeaderMaxValue(ListViewItem item, int line, int column)
        {
            // double.MinValue marks "no maximum"; then no row is written.
            if (((infoListViewMeasurement)item.Tag).max != double.MinValue)
            {
                sl.SetCellValue(line, column, Resources.Maximum);
                sl.SetCellValue(line, column + 1, ((infoListViewMeasurement)item.Tag).max);

                if (Settings.Default.ExportWithTemplate && ProbeFeatures.hasFeatureFarField(((infoListViewMeasurement)item.Tag).probeType))
                {
                    switch (((infoListViewMeasurement)item.Tag).units)
                    {
                        case FieldUnits.Units.V_m:
                            sl.SetCellValue(line, column + 2, FieldUnits.convertFieldFromDefaultUnit(((infoListViewMeasurement)item.Tag).max, FieldUnits.Units.W_m2));
                            sl.SetCellValue(line, column + 3, FieldUnits.convertFieldFromDefaultUnit(((infoListViewMeasurement)item.Tag).max, FieldUnits.Units.uT));
                            break;
                        case FieldUnits.Units.uT:
                            sl.SetCellValue(line, column + 2, FieldUnits.convertFieldFromDefaultUnit(FieldUnits.convertFieldToVmorUt(((infoListViewMeasurement)item.Tag).max, FieldUnits.Units.uT), FieldUnits.Units.V_m));
                            sl.SetCellValue(line, column + 3, FieldUnits.convertFieldFromDefaultUnit(FieldUnits.convertFieldToVmorUt(((infoListViewMeasurement)item.Tag).max, FieldUnits.Units.uT), FieldUnits.Units.W_m2));
                            break;
                        case FieldUnits.Units.W_m2:
                        case FieldUnits.Units.A_m:
                        case FieldUnits.Units.uA:
                            sl.SetCellValue(line, column + 2, FieldUnits.convertFieldFromDefaultUnit(FieldUnits.convertFieldToVmorUt(((infoListViewMeasurement)item.Tag).max, ((infoListViewMeasurement)item.Tag).units), FieldUnits.Units.V_m));
                            sl.SetCellValue(line, column + 3, FieldUnits.convertFieldFromDefaultUnit(FieldUnits.convertFieldToVmorUt(((infoListViewMeasurement)item.Tag).max, ((infoListViewMeasurement)item.Tag).units), FieldUnits.Units.uT));
                            break;
                    }
                }
                line++;
            }
            return line;
        }

        /// <summary>
        /// Limit rows appear only when a limit is set. The value row also needs non-empty text in
        /// the list column keyed sw_ref_limit_value, and the frequency row additionally needs a
        /// working frequency of zero or more.
        /// </summary>
        private int setHeaderLimit(ListViewItem item, int line, int column)
        {
            if (((infoListViewMeasurement)item.Tag).limit != Limit.Id.LIMIT_NOT_DEFINED)
            {
                sl.SetCellValue(line, column, Resources.LimitUpper);
                sl.SetCellValue(line++, column + 1, Limit.getName(((infoListViewMeasurement)item.Tag).limit));


                if (item.SubItems[item.ListView.Columns.IndexOfKey("sw_ref_limit_value")].Text != "")
                {
                    sl.SetCellValue(line, column, Resources.Limit_value_upper);
                    sl.SetCellValue(line++, column + 1, item.SubItems[item.ListView.Columns.IndexOfKey("sw_ref_limit_value")].Text);

                    if (((infoListViewMeasurement)item.Tag).workingFrequency >= 0)
                    {
                        sl.SetCellValue(line, column, Resources.Limit_calculated_at);
                        sl.SetCellValue(line++, column + 1, string.Format(new FrequencyFormatProvider(), "{0:f}", ((infoListViewMeasurement)item.Tag).workingFrequency));
                    }
                }
            }
            return line;
        }

        /// <summary>
        /// Writes the units row and returns the next row. It resets valueAmCalculated for this item
        /// and sets it again wherever µT is derived from another unit and marked "*". The µT case
        /// derives only V/m and W/m², so it gets no asterisk and no footnote.
        /// </summary>
        private int setHeaderUnit(ListViewItem item, int line, int column)
        {
            SLStyle styleBold = sl.CreateStyle();
            styleBold.Font.Bold = true;
            sl.SetCellValue(line, column, Resources.Units_Upper);
            sl.SetCellValue(line, column + 1, FieldUnits.GetUnitString(((infoListViewMeasurement)item.Tag).units));
            if (Settings.Default.ExportWithTemplate)
            {
                sl.SetCellStyle(line, column + 1, styleBold);
            }
            valueAmCalculated = false;

            if (Settings.Default.ExportWithTemplate && ProbeFeatures.hasFeatureFarField(((infoListViewMeasurement)item.Tag).probeType))
            {
                switch (((infoListViewMeasurement)item.Tag).units)
                {
                    case FieldUnits.Units.V_m:
                        sl.SetCellValue(line, column + 2, FieldUnits.GetUnitString(FieldUnits.Units.W_m2));
                        sl.SetCellValue(line, column + 3, FieldUnits.GetUnitString(FieldUnits.Units.uT) + "*");
                        valueAmCalculated = true;
                        break;
                    case FieldUnits.Units.uT:
                        sl.SetCellValue(line, column + 2, FieldUnits.GetUnitString(FieldUnits.Units.V_m));
                        sl.SetCellValue(line, column + 3, FieldUnits.GetUnitString(FieldUnits.Units.W_m2));
                        break;
                    case FieldUnits.Units.W_m2:
                    case FieldUnits.Units.A_m:
                    case FieldUnits.Units.uA:
                        sl.SetCellValue(line, column + 2, FieldUnits.GetUnitString(FieldUnits.Units.V_m));
                        sl.SetCellValue(line, column + 3, FieldUnits.GetUnitString(FieldUnits.Units.uT) + "*");
                        valueAmCalculated = true;
                        break;
                }
            }
            return ++line;
        }

        /// <summary>
        /// Adds a clustered column chart of the given range, 25 rows high and 9 columns wide, at
        /// Top/Left on the report sheet, and returns the row under it. When charts are disabled
        /// nothing is drawn and Top is returned.
        /// </summary>
        private int exportGraphSpatial(ListViewItem item, int StartRowIndex, int StartColumnIndex, int EndRowIndex, int EndColumnIndex, int Top, int Left, string tabDataName)
        {
            if (!Settings.Default.exportGraphInExcel)
                return Top;

            int heightGraph = 25,
                widthGraph = 9;

            // The data sheet must be selected while the chart range is created. The bundled template
            // has no "Data" sheet, so that selection fails and the report, which holds the table, stays.
            sl.SelectWorksheet(tabDataName);
            SLChart chart = sl.CreateChart(StartRowIndex, StartColumnIndex, EndRowIndex, EndColumnIndex);
            chart.SetChartType(SpreadsheetLight.Charts.SLColumnChartType.ClusteredColumn);

            // The chart was built from the data sheet's range but is inserted on Report, so Report
            // is selected before positioning.
            sl.SelectWorksheet(Report);
            chart.SetChartPosition(Top, Left, Top + heightGraph, Left + widthGraph);
            sl.InsertChart(chart);

            return Top + heightGraph;
        }

        /// <summary>
        /// Builds either a time chart (scatter with straight lines and a time axis) or, with
        /// is_fft, a spectrum (line chart, log value axis, Hz axis). The value axis title is the
        /// unit, followed on a new line by the limit name, its calculation frequency when positive
        /// and, for raw frequency data, the measured frequency. Returns the row under the chart, or
        /// Top when charts are disabled.
        /// </summary>
        private int exportGraph(ListViewItem item, int StartRowIndex, int StartColumnIndex, int EndRowIndex, int EndColumnIndex, int Top, int Left, string TabDataName, bool is_fft = false)
        {
            infoListViewMeasurement spec = (infoListViewMeasurement)item.Tag;

            // Do not export graph if not selected
            if (!Settings.Default.exportGraphInExcel)
                return Top;


            int heightGraph = 25;
            int widthGraph = 9;

            sl.SelectWorksheet(TabDataName);
            SLChart chart = sl.CreateChart(StartRowIndex, StartColumnIndex, EndRowIndex, EndColumnIndex);
            if (is_fft)
            {
                chart.SetChartType(SpreadsheetLight.Charts.SLLineChartType.Line);
            }
            else
            {
                chart.SetChartType(SpreadsheetLight.Charts.SLScatterChartType.ScatterWithStraightLines);
            }
            chart.PrimaryValueAxis.Title.Text = FieldUnits.GetUnitString(spec.units);

            // Both "not defined" and "undefined" limits leave the axis title as the unit alone.
            if ((spec.limit != Limit.Id.LIMIT_NOT_DEFINED) && (spec.limit != Limit.Id.UNDEFINED))
            {
                chart.PrimaryValueAxis.Title.Text += Environment.NewLine + Limit.getName(spec.limit);

                if (spec.workingFrequency > 0) chart.PrimaryValueAxis.Title.Text += " " + Resources.calculated_at + " " + string.Format(new FrequencyFormatProvider(), "{0:f}", spec.workingFrequency);
                if (spec.data_type == Probes.DataType.FREQUENCY_RAW)
                {
                    chart.PrimaryValueAxis.Title.Text += " " + Resources.at + " " + item.SubItems[item.ListView.Columns.IndexOfKey("frequencies")].Text;
                }
            }

            chart.PrimaryValueAxis.Title.SetTextRotated270Degrees();
            chart.PrimaryValueAxis.ShowTitle = true;

            if (is_fft)
            {
                // Base-10 log scale. A log axis cannot cross at zero, so the other axis crosses at
                // 1e-14.
                chart.PrimaryValueAxis.LogarithmicScale = 10.0;
                chart.PrimaryValueAxis.SetOtherAxisCrossing(0.00000000000001);
                chart.PrimaryTextAxis.Title.Text = "Hz";
                chart.PrimaryTextAxis.ShowTitle = true;
            }
            else
            {
                chart.PrimaryTextAxis.SourceLinked = false;
                // Time axis format: the ".0" fraction is dropped and only the part after the first
                // space is kept, so "dd/MM/yyyy HH:mm:ss.0" gives "HH:mm:ss". The format code
                // therefore needs a space between its date and time parts.
                chart.PrimaryTextAxis.FormatCode = styleDateTime.FormatCode.Replace(".0", "").Split(' ')[1];
            }

            sl.SelectWorksheet(Report);
            chart.SetChartPosition(Top, Left, Top + heightGraph, Left + widthGraph);
            sl.InsertChart(chart);

            /* set no colors for plot area */
            chart.PlotArea.ClearShapeProperties();

            return heightGraph + Top;
        }

        /// <summary>
        /// Writes a spectrum. The header holds span, filter, limit, max hold and units, then the
        /// FFT summary values, followed by a table of frequency rows with optional limit-line
        /// columns and a log line chart. It rewrites index 4 of the last summary row, so a summary
        /// row must exist first; both public flows add one before calling it.
        /// </summary>
        private void exportBodyFrequency(ListViewItem item)
        {
            string probeSerial;
            int line,
                column = 1,
                i;
            SLStyle styleBold = sl.CreateStyle();
            styleBold.Font.Bold = true;
            line = exportHeader(item, out column, 1, out probeSerial);
            line = setHeaderInitTime(item, line, column);
            if (Settings.Default.ExportWithTemplate) line++;
            sl.SetCellValue(line, column, Resources.Span);
            sl.SetCellValue(line++, column + 1, string.Format(new FrequencyFormatProvider(), "{0:f}", ((infoListViewMeasurement)item.Tag).span));

            sl.SetCellValue(line, column, Resources.Filter);
            sl.SetCellValue(line++, column + 1, string.Format(new FrequencyFormatProvider(), "{0:f}", ((infoListViewMeasurement)item.Tag).filter));

            line = setHeaderLimit(item, line, column);

            MaxHoldColumn maxHold = ((infoListViewMeasurement)item.Tag).maxHold;

            if (maxHold.enabled)
            {
                sl.SetCellValue(line, column, Resources.Max_hold);
                sl.SetCellValue(line++, column + 1, maxHold.ToStringCustomLabels(Resources.activated, Resources.no));
            }

            // The units row is written inline rather than through setHeaderUnit, so it gets no
            // derived columns and valueAmCalculated is left as it was.
            sl.SetCellValue(line, column, Resources.Units_Upper);
            sl.SetCellValue(line, column + 1, FieldUnits.GetUnitString(((infoListViewMeasurement)item.Tag).units));
            if (Settings.Default.ExportWithTemplate)
            {
                sl.SetCellStyle(line, column + 1, styleBold);
            }

            line++;

            // FFT summary values exist only when FFTpeakValue is not NaN. With a defined limit the
            // peak row is written and becomes the summary value. Without a limit the summary uses
            // the RMS value, and the RMS row is written in both cases.
            if (!double.IsNaN(((infoListViewMeasurement)item.Tag).FFTpeakValue))
            {
                if ((((infoListViewMeasurement)item.Tag).limit != Limit.Id.LIMIT_NOT_DEFINED) && (((infoListViewMeasurement)item.Tag).limit != Limit.Id.UNDEFINED))
                {
                    sl.SetCellValue(line, column, Resources.GlobalPeakValue);
                    sl.SetCellValue(line, column + 1, ((infoListViewMeasurement)item.Tag).FFTpeakValue);
                    measurementList.Last()[4] = ((infoListViewMeasurement)item.Tag).FFTpeakValue.ToString();
                    if (Settings.Default.ExportWithTemplate)
                    {
                        sl.SetCellStyle(line, column + 1, styleBold);
                    }
                    line++;
                }
                else
                {
                    measurementList.Last()[4] = ((infoListViewMeasurement)item.Tag).FFTrmsValue.ToString();
                }

                // The RMS row is labelled as the DC value for a DC field and as the total RMS
                // value otherwise.
                if (((infoListViewMeasurement)item.Tag).fieldType == EmData.Filtering.DC_FIELD)
                {
                    sl.SetCellValue(line, column, Resources.DC_value);
                }
                else
                {
                    sl.SetCellValue(line, column, Resources.Total_RMS_value);
                }
                sl.SetCellValue(line, column + 1, ((infoListViewMeasurement)item.Tag).FFTrmsValue);
                if (Settings.Default.ExportWithTemplate)
                {
                    sl.SetCellStyle(line, column + 1, styleBold);
                }
                line++;
            }
            // Here a NaN max, not double.MinValue as in the time header, means no maximum.
            // Otherwise the row also gives the frequency of the maximum in columns +2 and +3.
            if (!double.IsNaN(((infoListViewMeasurement)item.Tag).max))
            {
                sl.SetCellValue(line, column, Resources.Max_FFT);
                sl.SetCellValue(line, column + 1, ((infoListViewMeasurement)item.Tag).max);
                if (Settings.Default.ExportWithTemplate)
                {
                    sl.SetCellStyle(line, column + 1, styleBold);
                }

                sl.SetCellValue(line, column + 2, Resources.at);
                sl.SetCellValue(line++, column + 3, string.Format(new FrequencyFormatProvider(), "{0:f}", ((infoListViewMeasurement)item.Tag).maxFrequency));
            }
            if (Settings.Default.ExportWithTemplate)
            {
                line = Math.Max(line, _mapWithTemplatePosition);
            }
            int mapPosition = line;

            line = setHeaderGPS(item, line, column);

            // Titles go one row after the header block in plain layout, or on row 80 in template
            // layout. graphendnumRows keeps the plain-layout title row for the chart.
            int graphendnumRows = line = line + 1;
            if (Settings.Default.ExportWithTemplate)
            {
                line = _lineMeasurementDataIfFormatedExcel;
            }

            column = 1;

            /*set body /titles*/
            foreach (DataColumn dc in _SampleTable.Columns)
            {
                if (!dc.ReadOnly && dc.ColumnName != "unit")
                {
                    string ColumnTitle = Resources.ResourceManager.GetString(dc.ToString());

                    if (ColumnTitle != null)
                    {
                        sl.SetCellValue(line, column++, ColumnTitle);
                    }
                    else
                    {
                        sl.SetCellValue(line, column++, dc.ToString());
                    }
                }
            }
            
            // Plain-layout map column: one past the title columns, as in the time tables.
            int graphstartnumRows = column + 1;

            // Remembered because the limit-line titles share the data title row.
            int fft_header_row = line;
            line++;

            int fft_data_start_row = line;
            // fft_limit_start_column ends as the first free column after the widest data row,
            // where limit lines start. fft_f_min and fft_f_max collect the frequency range, and
            // fft_units takes the unit from the unit column.
            int fft_limit_start_column = 0;
            double fft_f_min = double.MaxValue;
            double fft_f_max = double.MinValue;
            FieldUnits.Units fft_units = FieldUnits.Units.default_dou_field;

            /*set data*/
            for (i = 0; i < _SampleTable.Rows.Count; i++)
            {
                column = 1;
                foreach (DataColumn dc in _SampleTable.Columns)
                {
                    string colName = dc.ColumnName;

                    switch (colName)
                    {
                        case "f":
                        case "FFT":
                        case "x":
                        case "y":
                        case "z":
                            // Missing or NaN values are skipped without advancing the column,
                            // unlike in the time tables, so later values in that row move one
                            // column left.
                            if (!(_SampleTable.Rows[i][dc] is DBNull) && !double.IsNaN((double)_SampleTable.Rows[i][dc]))
                            {
                                double value = (double)_SampleTable.Rows[i][dc];
                                sl.SetCellValue(line, column, value);
                                column++;

                                if (dc.ColumnName == "f")
                                {
                                    fft_f_min = Math.Min(fft_f_min, value);
                                    fft_f_max = Math.Max(fft_f_max, value);
                                }
                            }
                            break;
                        case "la":
                        case "lo":
                            if (Settings.Default.GPS_format == "1")
                            {
                                // With GPS_format "1" the text is parsed as a decimal in the
                                // current culture, and empty text leaves the cell blank. Otherwise
                                // the text is written as is. The column advances in both cases.
                                var sValue = _SampleTable.Rows[i][dc].ToString();
                                if (sValue != "")
                                {
                                    sl.SetCellValue(line, column, decimal.Parse(sValue));
                                }
                            }
                            else
                            {
                                sl.SetCellValue(line, column, _SampleTable.Rows[i][dc].ToString());
                            }
                            column++;
                            break;
                        case "unit":
                            // The unit column writes no cell. Every row overwrites fft_units, so
                            // the last row's unit is the one the limit lines use.
                            FieldUnits.GetUnitByString(_SampleTable.Rows[i][dc].ToString(), out fft_units);
                            break;
                        default:
                            // continue skips the fft_limit_start_column update for unlisted
                            // columns, which write nothing either.
                            continue;
                    }
                    fft_limit_start_column = Math.Max(column, fft_limit_start_column);
                }
                line++;
            }

            // One past the last data row, so end minus start equals the row count.
            int fft_data_end_row = line;

            // ====== Add limit lines to the FFT table
            int fft_limit_lines_added = 0;
            if (Settings.Default.FFT_limit_lines_enabled)
            {
                fft_limit_lines_added = AddLimitLinesToFftDataTable(sl, fft_header_row, fft_limit_start_column, fft_data_start_row, fft_data_end_row, fft_f_min, fft_f_max, fft_units);
            }

            // ====== Create the chart =========
            int header_row_for_hide_col = 3;
            // Columns 3 to 5 are hidden while the chart is created and shown again right after;
            // the value 3 serves both as the first column and as the count. The chart range ends
            // at column 2 + 3 + limit lines: column 5 with none, column 7 with two.
            int start_column_for_hide_col = 3;
            sl.HideColumn(start_column_for_hide_col, start_column_for_hide_col + header_row_for_hide_col - 1);

            if (Settings.Default.ExportWithTemplate)
            {
                int gPosition = Math.Max(graphendnumRows + 1, _graphWithTemplatePosition);
                // Template: the range is rows 80 to 80 + row count on the Data sheet, placed at
                // row 42 or below the header. No far-field footnote is written for spectra.
                exportGraph(item, _lineMeasurementDataIfFormatedExcel, 1, i + _lineMeasurementDataIfFormatedExcel, 2 + header_row_for_hide_col + fft_limit_lines_added, gPosition, 1, Data, true);
            }
            else
            {
                // Plain: the chart's left edge is one column past the final column reached in the
                // last data row.
                exportGraph(item, graphendnumRows, 1, i + graphendnumRows, 2 + header_row_for_hide_col + fft_limit_lines_added, graphendnumRows + 2, column + 1, Report, true);
            }
            sl.UnhideColumn(start_column_for_hide_col, start_column_for_hide_col + header_row_for_hide_col - 1);

            // ============ 
            if (Settings.Default.exportMapInExcel)
            {
                if (Settings.Default.ExportWithTemplate)
                {
                    exportMap(mapPosition, 1, _mapWithTemplateSize, _mapWithTemplateSize, item);
                }
                else
                {
                    exportMap(1, graphstartnumRows, 300, 300, item);
                }
            }
            sl.SelectWorksheet(Resources.Report);
        }

        /// <summary>
        /// Writes one column per exportable limit line beside the FFT table, starting at
        /// fft_limit_start_column, and returns how many columns it added (0 when none apply). It
        /// needs an absolute unit, at least one data row and a frequency range wider than zero, so
        /// a single-row table adds nothing.
        /// </summary>
        private int AddLimitLinesToFftDataTable(SLDocument sl, int fft_header_row, int fft_limit_start_column, int fft_data_start_row, int fft_data_end_row, double fft_f_min, double fft_f_max, FieldUnits.Units units)
        {
            int column_next = fft_limit_start_column;

            SettingsExportLimitLines limitLines = new SettingsExportLimitLines();

            if (sl != null && FieldUnits.IsAbsoluteUnit(units) && fft_data_end_row > fft_data_start_row && fft_f_max > fft_f_min)
            {
                int number_of_lines = fft_data_end_row - fft_data_start_row;
                // Limit values are computed at evenly spaced frequencies from fft_f_min to
                // fft_f_max, one per data row, not read from the f column. For example, 10 rows
                // from 10 to 100 Hz give steps of 10 Hz, so row k uses 10 + 10k Hz.
                double freq_delta = (fft_f_max - fft_f_min) / (number_of_lines - 1);

                foreach (var iter in limitLines.available)
                {
                    ProbeSpecs.LimitDefinition limitDefinition;
                    EmData.Field fld;

                    // A line is added when the settings mark it for export, the unit maps to a
                    // field, the limit has a definition for that field, and IsDefined accepts the
                    // measured frequency range.
                    if (limitLines.IsToBeExported(iter.Item2) &&
                        FieldUnits.GetFieldByUnit(units, out fld) &&
                        ProbeSpecs.LimitDefinition.GetDefinition(iter.Item2, fld, out limitDefinition) && limitDefinition.IsDefined(fld, fft_f_min, fft_f_max))
                    {
                        // Item1 of each available entry is the column title, and Item2 is the
                        // limit identifier used for the lookups.
                        sl.SetCellValue(fft_header_row, column_next, iter.Item1);

                        for (int i = 0; i < number_of_lines; i++)
                        {
                            double freq_hz = fft_f_min + i * freq_delta;
                            double value;
                            if (limitDefinition.GetValueAtFreq(freq_hz, units, out value))
                            {
                                sl.SetCellValue(fft_header_row + 1 + i, column_next, value);
                            }
                            else
                            {
                                // Frequencies where the limit has no value get =NA() instead of a
                                // number.
                                sl.SetCellValue(fft_header_row + 1 + i, column_next, "=NA()");
                            }
                        }

                        column_next++;
                    }
                }
            }

            return column_next - fft_limit_start_column;
        }

        /// <summary>
        /// Builds the tab name from the date column, plus "_" and the name when one exists. Spaces
        /// become "_", and ":" and "/" become "-", so "A B:C/D" with name "N" gives "A_B-C-D_N".
        /// The result is cut to 31 characters, the longest sheet name Excel allows. Two items with
        /// the same date and name give the same tab name.
        /// </summary>
        private string getTabName(ListViewItem item)
        {
            string derName = item.SubItems[item.ListView.Columns.IndexOfKey("name")].Text;
            string derDate = item.SubItems[item.ListView.Columns.IndexOfKey("date_time")].Text;

            if (derName != "")
            {
                derDate = derDate + "_" + derName;
            }
            string Sheet = derDate.Replace(" ", "_").Replace(":", "-").Replace(@"/", "-");
            return Sheet.Substring(0, Math.Min(Sheet.Length, 31));
        }

        /// <summary>
        /// File name without extension: the device serial, date and optional name joined by "_",
        /// with the same character replacements as getTabName but no length cut.
        /// exportSaveFile(item) and SetChartsToPaintEmptyCellsAsGaps both call it, so they address
        /// the same file.
        /// </summary>
        private string getFileNameToExport(ListViewItem item)
        {
            string derName = item.SubItems[item.ListView.Columns.IndexOfKey("name")].Text;
            string derDate = _serial + "_" + item.SubItems[item.ListView.Columns.IndexOfKey("date_time")].Text;

            if (derName != "")
            {
                derDate = derDate + "_" + derName;
            }
            return derDate.Replace(" ", "_").Replace(":", "-").Replace(@"/", "-");
        }

        /// <summary>
        /// Turns the template sheet into the summary: renames it, writes a bold header on row 8 in
        /// columns 2 to 11, then one row per recorded measurement from row 9. It must run after the
        /// last exportAddMeasurementToExport, since each of those copies the sheet renamed here.
        /// Saving is left to the caller.
        /// </summary>
        public void exportFinalize()
        {
            int line = 8;
            SLStyle styleMeasurementList = sl.CreateStyle();
            styleMeasurementList.Font.Bold = true;
            styleMeasurementList.Font.FontSize = 12;

            // After this rename no sheet is named _report any more, so no further measurement tab
            // can be copied from it.
            sl.RenameWorksheet(_report, Resources.Summary);
            sl.SelectWorksheet(Resources.Summary);

            sl.SetCellStyle(line, 2, styleMeasurementList);
            sl.SetCellValue(line, 2, Resources.date);

            sl.SetCellStyle(line, 3, styleMeasurementList);
            sl.SetCellValue(line, 3, Resources.name);

            sl.SetCellStyle(line, 4, styleMeasurementList);
            sl.SetCellValue(line, 4, Resources.probe);
            sl.SetColumnWidth(4, 22);

            sl.SetCellStyle(line, 5, styleMeasurementList);
            sl.SetCellValue(line, 5, Resources.samples);
            sl.SetColumnWidth(5, 16);

            sl.SetCellStyle(line, 6, styleMeasurementList);
            sl.SetCellValue(line, 6, Resources.value);

            sl.SetCellStyle(line, 7, styleMeasurementList);
            sl.SetCellValue(line, 7, Resources.units);

            sl.SetCellStyle(line, 8, styleMeasurementList);
            sl.SetCellValue(line, 8, Resources.description);
            sl.SetColumnWidth(8, 26);

            sl.SetCellStyle(line, 9, styleMeasurementList);
            sl.SetCellValue(line, 9, Resources.Latitude);
            sl.SetColumnWidth(9, 19);

            sl.SetCellStyle(line, 10, styleMeasurementList);
            sl.SetCellValue(line, 10, Resources.Longitude);
            sl.SetColumnWidth(10, 19);

            sl.SetCellStyle(line, 11, styleMeasurementList);
            if (_heightInFeet)
            {
                sl.SetCellValue(line, 11, Resources.Height + " (ft)");
            }
            else
            {
                sl.SetCellValue(line, 11, Resources.Height + " (m)");
            }
            sl.SetColumnWidth(11, 10);
            // Column 11 holds the height and is unhidden so it shows even if the sheet had it
            // hidden.
            sl.UnhideColumn(11);

            line++;

            foreach (string[] measurement in measurementList)
            {
                int column = 2;
                // Fields go into consecutive columns starting at 2, so array index 4 lands in
                // column 6.
                foreach (string attribut in measurement)
                {
                    // Column 6 is the value. Text that parses as a double in the current culture,
                    // as produced by ToString earlier, becomes a number; anything else stays text.
                    if (column == 6)
                    {
                        double tmp;
                        if (double.TryParse(attribut, out tmp))
                        {
                            sl.SetCellValue(line, column++, tmp);
                        }
                        else { sl.SetCellValue(line, column++, attribut); }
                    }
                    else
                    {
                        sl.SetCellValue(line, column++, attribut);
                    }
                }
                line++;
            }
        }

        private void SetChartsToPaintEmptyCellsAsGaps(ListViewItem item)
        {
            // Points at the file exportSaveFile(item) wrote, using the same name from
            // getFileNameToExport.
            String filename = Path.Combine(_exportPath, getFileNameToExport(item) + ".xlsx");

            ExcelSetChartsToPaintEmptyCellsAsGaps(filename);
        }


        /// <summary>
        /// Rewrites every chart part of an already saved workbook so that blank cells are drawn as
        /// gaps instead of zeros. The file must exist and must not be open elsewhere, because it is
        /// opened in update mode. Only the exact text `&lt;c:dispBlanksAs val="zero" /&gt;` is
        /// matched, so any other spacing or attribute order is left unchanged. Nothing is done
        /// when the last save failed.
        /// </summary>
        public void ExcelSetChartsToPaintEmptyCellsAsGaps(string filename)
        {
            if (!_saved)
                return;
            // In every chart part of the saved file, the 'dispBlanksAs' flag set to "zero"
            // is replaced by "gap", so that empty cells are not drawn as zero values.
            using (ZipArchive archive = ZipFile.Open(filename, ZipArchiveMode.Update))
            {
                // Chart entry names are collected first, so entries are deleted and recreated only
                // after the enumeration of archive.Entries has ended.
                List<string> chartNames = new List<string>();
                foreach (var item in archive.Entries)
                {
                    // Only entries under xl/drawings/charts/ are treated as chart parts.
                    if (null != item && null != item.FullName &&
                       item.FullName.StartsWith("xl/drawings/charts/"))
                    {
                        chartNames.Add(item.FullName);
                    }
                }

                foreach (var chartName in chartNames)
                {
                    ZipArchiveEntry entry = archive.GetEntry(chartName);
                    if (null != entry)
                    {
                        string chartNameValue = entry.FullName;

                        // Each chart part goes through a temporary file: extract, read, replace,
                        // write back, then the entry is deleted and recreated under the same name
                        // from that file.
                        string tmpfileForExtracting = Path.GetTempFileName();
                        entry.ExtractToFile(tmpfileForExtracting, true);
                        string contentExtracted = File.ReadAllText(tmpfileForExtracting);

                        if (contentExtracted.Contains("<c:dispBlanksAs val=\"zero\" />"))
                        {
                            File.WriteAllText(tmpfileForExtracting, contentExtracted.Replace(
                                "<c:dispBlanksAs val=\"zero\" />", "<c:dispBlanksAs val=\"gap\" />"));

                            entry.Delete();
                            archive.CreateEntryFromFile(tmpfileForExtracting, chartNameValue);
                        }
                    }
                }
            }
        }

        private void exportSaveFile(ListViewItem item)
        {
            // Saves under _exportPath with the name from getFileNameToExport and the .xlsx
            // extension.
            exportSaveFile(Path.Combine(_exportPath, getFileNameToExport(item) + ".xlsx"));
        }

        /// <summary>
        /// Saves sl to filename. If the file exists and is in use, a dialog asks the user to close
        /// it; its result is not read and the save is attempted either way.
        /// </summary>
        public void exportSaveFile(string filename)
        {
            if (File.Exists(filename) && FileUtils.FileIsBeingUsed(new FileInfo(filename)))
            {
                MessageBox.Show(new Form() { TopMost = true }, string.Format(Resources.File_0_is_already_opened_please_close_it_and_click_OK, filename), "Error", MessageBoxButtons.OKCancel);
            }
            // Cleared before the attempt, so a failed save leaves it false and the gap patch is
            // skipped.
            _saved = false;
            try
            {
                // Save errors are shown to the user and not rethrown. The gap rewrite that follows
                // is then skipped.
                sl.SaveAs(filename);
                _saved = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(new Form() { TopMost = true }, Resources.Error + ":" + ex.ToString());
            }
        }

        /// <summary>
        /// Downloads a hybrid static map centred on the item's longitude and latitude at the
        /// configured zoom into tmp.png under the local path. When that succeeds, the picture is
        /// inserted with its top-left at row Top + 1, column Left, and in template layout a bold
        /// Location label goes on row Top, column 2. Every map uses the same tmp.png path.
        /// </summary>
        private void exportMap(int Top, int Left, int height, int width, ListViewItem item)
        {
            SLStyle styleBold = sl.CreateStyle();
            styleBold.Font.Bold = true;
            if (GoogleMapsStatic.SaveStaticMap(Settings.Default.localPath
                + @"/tmp.png",
                ((infoListViewMeasurement)item.Tag).longitude, ((infoListViewMeasurement)item.Tag).latitude,
                Settings.Default.googleMapsZoom,
                GoogleMapsStatic.maptype.hybrid,
                height, width, "YOUR_GOOGLE_MAPS_API_KEY"))
            {
                if (Settings.Default.ExportWithTemplate)
                {
                    sl.SetCellValue(Top, 2, Resources.Location);
                    sl.SetCellStyle(Top, 2, styleBold);
                }
                SpreadsheetLight.Drawing.SLPicture pic = new SpreadsheetLight.Drawing.SLPicture(Path.Combine(Settings.Default.localPath, @"tmp.png"));
                pic.SetPosition(Top + 1, Left);
                sl.InsertPicture(pic);
            }
        }

        /// <summary>
        /// Inserts the item's screenshot pictures when the setting is on and snapshot rows exist.
        /// In template layout the last snapshot goes on the report at row 9, column 6, under a
        /// label, and its row is removed from _snapshots; the others follow in a grid starting at
        /// column 17. In plain layout all of them go in a grid after a ScreenShots sheet is added.
        /// </summary>
        private void exportScreenShots(ListViewItem item)
        {
            if (!Settings.Default.exportSnapshotsInExcel)
                return;

            // widthScreenshot is passed as the row and heightScreenshot as the column of
            // SetPosition. Pictures step 6 columns at a time, and after the one at column 13 (plus
            // offset) the next wraps back 25 rows lower. That gives three per band: columns 1, 7
            // and 13 in plain layout, or 17, 23 and 29 in template layout.
            int widthScreenshot = 1,
                heightScreenshot = 1,
                offsetExistingContent = 0;

            if (_snapshots != null && _snapshots.Rows.Count >= 1)
            {
                if (Settings.Default.ExportWithTemplate)
                {
                    int line = 8;
                    int column = 6;
                    sl.SelectWorksheet(Report);
                    // The newest snapshot is the last row, and Screenshot.getLocalPath turns its
                    // file_name into a local path. A missing file is skipped, but its row is still
                    // removed.
                    String filename = Screenshot.getLocalPath(_snapshots.Rows[_snapshots.Rows.Count - 1]["file_name"].ToString());

                    /*add png on Worksheet Report*/
                    if (File.Exists(filename))
                    {
                        sl.SetCellValue(line, column + 1, Resources.Screenshot);
                        SpreadsheetLight.Drawing.SLPicture pic = new SpreadsheetLight.Drawing.SLPicture(filename);
                        pic.SetPosition(line + 1, column);
                        sl.InsertPicture(pic);
                    }

                    _snapshots.Rows.RemoveAt(_snapshots.Rows.Count - 1);
                    // If that was the only snapshot the method ends here, with Report already
                    // selected.
                    if (_snapshots.Rows.Count == 0)
                    {
                        return;
                    }
                    offsetExistingContent = 16;
                    heightScreenshot += offsetExistingContent;
                }
                else
                {
                    sl.AddWorksheet(ScreenShots);
                }
                int i = 0;
                foreach (DataRow dr in _snapshots.Rows)
                {
                    // Rows are read by the counter i in step with the enumeration, in table order.
                    // Missing files are skipped without taking a grid slot.
                    string filename = Screenshot.getLocalPath(_snapshots.Rows[i++]["file_name"].ToString());
                    if (File.Exists(filename))
                    {
                        SpreadsheetLight.Drawing.SLPicture pic = new SpreadsheetLight.Drawing.SLPicture(filename);
                        pic.SetPosition(widthScreenshot, heightScreenshot);
                        if (heightScreenshot == 13 + offsetExistingContent)
                        {
                            heightScreenshot = 1 + offsetExistingContent;
                            widthScreenshot += 25;
                        }
                        else
                        {
                            heightScreenshot += 6;
                        }
                        sl.InsertPicture(pic);
                    }
                }
            }

            // Reselects the item's sheet so that later writes go there rather than to the
            // ScreenShots sheet.
            sl.SelectWorksheet(Report);
        }
    }
}
