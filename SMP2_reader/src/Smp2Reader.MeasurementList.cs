/*
 * Builds and drives the list of stored measurements and the sample view that opens when a row is
 * chosen. GUI_ListViewMeasurementInit defines keyed columns. GUI_ListViewMeasurementFill turns
 * each row of _measurementDataTable into a list item whose Tag is an infoListViewMeasurement
 * holding the parsed values, and it widens hidden columns only when some row uses them. A click
 * leads to listViewMeasurementSelectLine, which sets the chart up for the measurement kind. It
 * then shows samples already cached in _SamplesTable, or asks the device for them through
 * _smp.user_data callbacks. _SamplesTable is kept index-aligned with the list items, so Init must
 * run before Fill, and Fill before any selection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Threading;
using System.Reflection.Emit;
using System.Globalization;

using System.Drawing;


using System.Resources;
using SpreadsheetLight;

using Utils;

using Physics;
using ProbeSpecs;
using Units = Physics.FieldUnits.Units;
using ProbeType = ProbeSpecs.Probes.ProbeType;
using SensorType = ProbeSpecs.Sensor.SensorType;
using SensorId = ProbeSpecs.Sensor.Id;

using Field = Physics.EmData.Field;
using FieldType = Physics.EmData.Filtering;
using Magnitude = Physics.EmData.Magnitude;



namespace SMP2_reader
{
    /// <summary>
    /// GUI and parameters for SMP2 reader app
    /// </summary>
    public partial class Smp2Reader : System.Windows.Forms.Form
    {

        /// <summary>
        /// Column keys added here are looked up by name in GUI_ListViewMeasurementFill to widen
        /// them, and Fill adds subitems in this same column order. A width of 0 keeps a column
        /// hidden until Fill finds a row that needs it.
        /// </summary>
        private void GUI_ListViewMeasurementInit()
        {
            listViewMeasurement.Clear();
            listViewMeasurement.View = View.Details;
            listViewMeasurement.CheckBoxes = true;
            // The first column shows the item Text, which Fill leaves empty, together with the row
            // checkbox.
            listViewMeasurement.Columns.Add("+", 25, HorizontalAlignment.Center);
            listViewMeasurement.Columns.Add("date_time", Properties.Resources.date, 130, HorizontalAlignment.Center);
            // Hidden at first; Fill widens it to 110 as soon as one row has a non-empty name.
            listViewMeasurement.Columns.Add("name", Properties.Resources.name, 0, HorizontalAlignment.Center);
            listViewMeasurement.Columns.Add("probe", Properties.Resources.probe, 90, HorizontalAlignment.Center);
            listViewMeasurement.Columns.Add("frequencies", Properties.Resources.frequencies, 90, HorizontalAlignment.Center);
            listViewMeasurement.Columns.Add("gps", Properties.Resources.gps, 40, HorizontalAlignment.Center);
            listViewMeasurement.Columns.Add("units", Properties.Resources.units, 60, HorizontalAlignment.Center);
            listViewMeasurement.Columns.Add("field", Properties.Resources.Field, 50, HorizontalAlignment.Center);
            // Hidden at first; Fill widens it to 60 when a row is AC or AC-DC.
            listViewMeasurement.Columns.Add("field_type", Properties.Resources.fieldType, 0, HorizontalAlignment.Center);
            listViewMeasurement.Columns.Add("samples", Properties.Resources.samples, 70, HorizontalAlignment.Center);
            listViewMeasurement.Columns.Add("limit", Properties.Resources.Limit, 90, HorizontalAlignment.Center);
            listViewMeasurement.Columns.Add("avg_interval_sec", Properties.Resources.avg_interval_sec_or_span, 90, HorizontalAlignment.Center);
            listViewMeasurement.Columns.Add("avg_type", Properties.Resources.avg_type_or_filter, 90, HorizontalAlignment.Center);
            listViewMeasurement.Columns.Add("log_interval_sec", Properties.Resources.interval_sec, 90, HorizontalAlignment.Center);
            // These last five columns start hidden and are each widened by Fill when at least one
            // row has the feature enabled or has a value to show.
            listViewMeasurement.Columns.Add("is_max_hold", Properties.Resources.maxHold, 0, HorizontalAlignment.Center);
            listViewMeasurement.Columns.Add("correction_freq", Properties.Resources.working_freq, 0, HorizontalAlignment.Center);
            listViewMeasurement.Columns.Add("sw_ref_limit_value", Properties.Resources.limit_value, 0, HorizontalAlignment.Center);
            listViewMeasurement.Columns.Add("correction_on", Properties.Resources.correction_factor, 0, HorizontalAlignment.Center);
            listViewMeasurement.Columns.Add("is_fast_rms", Properties.Resources.fast_RMS, 0, HorizontalAlignment.Center);
                      
        }

        /// <summary>
        /// Clear listview while loading and display loading in progress
        /// </summary>
        private void GUI_ListViewMeasurementLoading()
        {
            // Replaces any list content with a two-row placeholder while the table is being
            // loaded.
            listViewMeasurement.Items.Clear();
            // Checkboxes are turned off so the blank placeholder rows do not show a box.
            listViewMeasurement.CheckBoxes = false;
            //add 2 blank line
            ListViewItem lvi = new ListViewItem();
            lvi.Text = "";
            listViewMeasurement.Items.Add(lvi);
            lvi = new ListViewItem();
            lvi.Text = "";
            // The text lands in the second column, which is the date column, so it appears beside
            // an empty checkbox column.
            lvi.SubItems.Add("Loading ...");
            listViewMeasurement.Items.Add(lvi);

            // The list stays disabled until GUI_ListViewMeasurementFill enables it again.
            listViewMeasurement.Enabled = false;    
        }

        /// <summary>
        /// Rebuilds every item from _measurementDataTable. Each pass of the loop parses one data
        /// row into the item's tag, then adds subitems in the column order set by
        /// GUI_ListViewMeasurementInit. Several cells depend on optional columns, which are checked
        /// with Columns.Contains so tables that lack them still load. _samplesNumber is reset here
        /// and then summed over all rows.
        /// </summary>
        private void GUI_ListViewMeasurementFill()
        {
            listViewMeasurement.Items.Clear();
            listViewMeasurement.CheckBoxes = true;
            listViewMeasurement.Enabled = true;
            _samplesNumber = 0;
            //option disabling the bouton
            reloadMeasurementsToolStripMenuItem.Enabled = true;
            // With no table the list is left empty and enabled, and _SamplesTable is not rebuilt.
            if (_measurementDataTable == null) return;
            // One null slot is added per row, so a list item's index is also its index here. Null
            // means no samples are cached yet, and measurementIsCompletelyDownloaded tests for
            // exactly that.
            _SamplesTable = new List<DataTable>();
            for (int datarow = 0; datarow < _measurementDataTable.Rows.Count; datarow++)
            {
                ListViewItem lvi;
                infoListViewMeasurement lviMeasTag;
                _SamplesTable.Add(null);
                lvi = new ListViewItem();
                lvi.Text = "";
                //init item information
                lvi.Tag = new infoListViewMeasurement();
                // lviMeasTag and lvi.Tag refer to the same object, so fields set through either
                // name are seen through the other.
                lviMeasTag = (infoListViewMeasurement)lvi.Tag;
                double value = 0;
                // The log interval is parsed in the invariant culture and falls back to 0 when the
                // cell cannot be parsed.
                if (getDoubleInvariant(_measurementDataTable.Rows[datarow]["log_interval_sec"], out value))
                    ((infoListViewMeasurement)lvi.Tag).log_interval_second = value;
                else
                    ((infoListViewMeasurement)lvi.Tag).log_interval_second = 0;
                int id;
                // When the id cell is not an integer, the tag keeps its default id.
                if (int.TryParse(_measurementDataTable.Rows[datarow]["id"].ToString(), out id))
                    ((infoListViewMeasurement)lvi.Tag).id = id;
                ((infoListViewMeasurement)lvi.Tag).units = (Units)getInt(_measurementDataTable.Rows[datarow]["unit_id"]);
                ((infoListViewMeasurement)lvi.Tag).avg_interval_sec = (int)getInt(_measurementDataTable.Rows[datarow]["avg_interval_sec"]);
                ((infoListViewMeasurement)lvi.Tag).span = (int)getInt(_measurementDataTable.Rows[datarow]["span"]);
                ((infoListViewMeasurement)lvi.Tag).filter = (int)getInt(_measurementDataTable.Rows[datarow]["filter"]);
                ((infoListViewMeasurement)lvi.Tag).limit = (ProbeSpecs.Limit.Id)getInt(_measurementDataTable.Rows[datarow]["ref_limit_id"]);
                ((infoListViewMeasurement)lvi.Tag).field = (int)getInt(_measurementDataTable.Rows[datarow]["field"]);
                // field_type is optional. Without it fieldType keeps its default, and the
                // field-type cell further down is left empty.
                if (_measurementDataTable.Columns.Contains("field_type"))
                {
                    ((infoListViewMeasurement)lvi.Tag).fieldType = (FieldType)getInt(_measurementDataTable.Rows[datarow]["field_type"]);
                }
                ((infoListViewMeasurement)lvi.Tag).probeVersion = (int)getInt(_measurementDataTable.Rows[datarow]["probeV"]);
                ((infoListViewMeasurement)lvi.Tag).probeClass = (int)getInt(_measurementDataTable.Rows[datarow]["probeC"]);
                ((infoListViewMeasurement)lvi.Tag).probeType =
                    (ProbeType)getInt((((String)_measurementDataTable.Rows[datarow]["probe"]).Substring(4, 2)));
                ((infoListViewMeasurement)lvi.Tag).init_time =
                    DateTime.Parse(_measurementDataTable.Rows[datarow]["date_time"].ToString());
                // Max hold has three outcomes. A flag of 0 disables it. A non-zero flag with a
                // parsable log interval enables it with that interval and the device firmware
                // version. Otherwise it is enabled without an interval. When the column is
                // missing, maxHold keeps the tag's default value, which is later used for its
                // cell.
                if (_measurementDataTable.Columns.Contains("is_max_hold"))
                {
                    double interval=-1;
                    if ((int)getInt(_measurementDataTable.Rows[datarow]["is_max_hold"]) == 0)
                    {
                        ((infoListViewMeasurement)lvi.Tag).maxHold = new MaxHoldColumn(false);
                    }
                    else if (getDoubleInvariant(_measurementDataTable.Rows[datarow]["log_interval_sec"], out interval))
                    {
                        ((infoListViewMeasurement)lvi.Tag).maxHold = new MaxHoldColumn(true, (float)interval, _smp.system.fw_version);
                    }
                    else
                    {
                        ((infoListViewMeasurement)lvi.Tag).maxHold = new MaxHoldColumn(true);
                    }
                }
                // Any non-zero gps value counts as GPS enabled.
                if ((int)getInt(_measurementDataTable.Rows[datarow]["gps"]) == 0)
                    ((infoListViewMeasurement)lvi.Tag).gps = false;
                else
                    ((infoListViewMeasurement)lvi.Tag).gps = true;
                ((infoListViewMeasurement)lvi.Tag).data_type = (Probes.DataType)getInt((_measurementDataTable.Rows[datarow]["data_type"]));
                ((infoListViewMeasurement)lvi.Tag).avg_type = (Probes.AvgType)getInt((_measurementDataTable.Rows[datarow]["avg_type"]));
                if (_measurementDataTable.Columns.Contains("sampling_mode"))
                {
                    ((infoListViewMeasurement)lvi.Tag).sampling_mode = (Probes.SamplingMode)getInt((_measurementDataTable.Rows[datarow]["sampling_mode"]));
                }
                // Sample statistics are read only when the column exists and the cell is not
                // empty. An empty cell leads to the else branch, where the first such row is
                // recorded for a later count query.
                if (_measurementDataTable.Columns.Contains("sample_count") && 
                    _measurementDataTable.Rows[datarow]["sample_count"].ToString() != "" )
                {
                    lviMeasTag.samples = (int)(getInt(_measurementDataTable.Rows[datarow]["sample_count"]));
                    // This adds to the total sample count across all listed measurements.
                    _samplesNumber += lviMeasTag.samples;
                    lviMeasTag.gps_best_sample_id = (int)getInt(_measurementDataTable.Rows[datarow]["gps_best_sample_id"]);
                    lviMeasTag.gps_count = (int)(getInt(_measurementDataTable.Rows[datarow]["gps_count"]));
                    // The id of the last sample is derived from the lowest id and the count. For
                    // example, a lowest id of 500 with 20 samples gives 500 + 20 - 1 = 519, which
                    // is later used to query the last average sample.
                    lviMeasTag.sample_last_id = (int)getInt(_measurementDataTable.Rows[datarow]["sample_lowest_id"]) + lviMeasTag.samples - 1;

                    // Two-channel frequency rows get no min or max values.
                    if (lviMeasTag.data_type != Probes.DataType.DataTypeFrequency2ch)
                    {
                        // When the peak is the principal value, min and max come from p_max and
                        // p_min; otherwise they come from rms_max and rms_min. Each value is
                        // converted from the default unit to the row's unit, and any value that
                        // cannot be parsed leaves the tag's default in place.
                        if (infoListViewMeasurement.isPeakValuePrincipalValue(lvi))
                        {
                            //peak values of spatial object are printed only instead of RMS
                            if (getDoubleInvariant(_measurementDataTable.Rows[datarow]["p_max"], out value))
                            {
                                lviMeasTag.max =
                                    FieldUnits.convertFieldFromDefaultUnit(value, ((infoListViewMeasurement)lvi.Tag).units);
                            }
                            if (getDoubleInvariant(_measurementDataTable.Rows[datarow]["p_min"], out value))
                            {
                                lviMeasTag.min =
                                    FieldUnits.convertFieldFromDefaultUnit(value, ((infoListViewMeasurement)lvi.Tag).units);
                            }
                        }
                        else
                        {
                            if (getDoubleInvariant(_measurementDataTable.Rows[datarow]["rms_max"], out value))
                            {
                                lviMeasTag.max =
                                    FieldUnits.convertFieldFromDefaultUnit(value, ((infoListViewMeasurement)lvi.Tag).units);
                            }
                            if (getDoubleInvariant(_measurementDataTable.Rows[datarow]["rms_min"], out value))
                            {
                                lviMeasTag.min =
                                    FieldUnits.convertFieldFromDefaultUnit(value, ((infoListViewMeasurement)lvi.Tag).units);
                            }
                        }
                    }
                }
                else
                {
                    //one measurement at least needs to check for samples
                    if (this._indexItemListViewMeasurementToGetSamplesInformation < 0)
                        _indexItemListViewMeasurementToGetSamplesInformation = datarow;
                }
                // This is the first subitem after the item Text, so it lands in the date_time
                // column.
                lvi.SubItems.Add(((infoListViewMeasurement)lvi.Tag).init_time.ToString(_longDateTimeFormat));
                string name=_measurementDataTable.Rows[datarow]["name"].ToString();
                // Column widths are only ever raised inside this loop, so one named row is enough
                // to show the name column for the whole list.
                if (name != "")
                {
                    listViewMeasurement.Columns["name"].Width = 110;
                }
                lvi.SubItems.Add(name);
                
                lvi.SubItems.Add(_measurementDataTable.Rows[datarow]["probe"].ToString());
                // Spectrum rows show an empty frequency cell. The first spectrum row, like the
                // first row with no sample statistics, is stored in
                // _indexItemListViewMeasurementToGetSamplesInformation, but only while that field
                // is still negative, so the earliest such row wins. This method does not reset the
                // field.
                if (((infoListViewMeasurement)lvi.Tag).data_type == Probes.DataType.DataTypeSpectrum)
                {
                    lvi.SubItems.Add("");
                    if (this._indexItemListViewMeasurementToGetSamplesInformation < 0)
                        _indexItemListViewMeasurementToGetSamplesInformation = datarow;
                }
                else
                {
                    //sand frequencies.
                    lvi.SubItems.Add(Probes.GetFrequencyDescription(
                        _measurementDataTable.Rows[datarow]["probe"].ToString(), //Probe Model
                        (ProbeNumbering.Id)lviMeasTag.probeVersion,
                        (ProbeNumbering.Id)lviMeasTag.probeClass));
                }
                // The GPS cell shows yes or no according to gps_count when the row has samples,
                // "-" when the sample count is not positive, and no when GPS was off for the
                // measurement.
                if (((infoListViewMeasurement)lvi.Tag).gps)
                {
                    if (lviMeasTag.samples > 0)
                    {
                        if (lviMeasTag.gps_count > 0)
                            lvi.SubItems.Add(Properties.Resources.yes);
                        else
                            lvi.SubItems.Add(Properties.Resources.no);
                    }
                    else
                    {
                        lvi.SubItems.Add("-");
                    }

                }
                else
                {
                    lvi.SubItems.Add(Properties.Resources.no);
                }
                // These two cells show the unit text and the field name.
                lvi.SubItems.Add(FieldUnits.GetUnitString(((infoListViewMeasurement)lvi.Tag).units));
                lvi.SubItems.Add(Physics.EmData.FieldGetName(((infoListViewMeasurement)lvi.Tag).field));
                // AC and AC-DC rows also widen the field-type column. Every other enum value is
                // shown as DC.
                if (_measurementDataTable.Columns.Contains("field_type"))
                {
                    if (((infoListViewMeasurement)lvi.Tag).fieldType == FieldType.FieldTypeAC)
                    {
                        lvi.SubItems.Add("AC");
                        listViewMeasurement.Columns["field_type"].Width = 60;
                    }
                    else if (((infoListViewMeasurement)lvi.Tag).fieldType == FieldType.FieldTypeACandDC)
                    {
                        lvi.SubItems.Add("AC-DC");
                        listViewMeasurement.Columns["field_type"].Width = 60;
                    }
                    else
                        lvi.SubItems.Add("DC");
                }
                else
                {
                    lvi.SubItems.Add("");
                }

                //samples
                if (infoListViewMeasurement.getMeasDataType(lvi) == Probes.DataType.DataTypeFrequency2ch)
                {
                    // The samples cell shows "FFT" for two-channel frequency rows and stays empty
                    // while samples is still -1, meaning the count has not been read. Spatial rows
                    // get the raw count with " pts", and other rows get the raw count text.
                    lvi.SubItems.Add("FFT");
                }
                else if (((infoListViewMeasurement)lvi.Tag).samples == -1)
                {
                    lvi.SubItems.Add("");       //not read yet
                }
                else if (infoListViewMeasurement.getMeasSamplingMode(lvi) == Probes.SamplingMode.Spatial)
                {
                    if (_measurementDataTable.Columns.Contains("sample_count"))
                    {
                        lvi.SubItems.Add(_measurementDataTable.Rows[datarow]["sample_count"].ToString() + " pts");
                    }
                }
                else
                {
                    if (_measurementDataTable.Columns.Contains("sample_count"))
                    {
                        lvi.SubItems.Add(_measurementDataTable.Rows[datarow]["sample_count"].ToString());
                    }
                }
                // limit
                lvi.SubItems.Add(ProbeSpecs.Limit.getName(lviMeasTag.limit));
                // For non-FFT rows the next three cells hold the averaging interval, the averaging
                // type and the log interval. FFT rows reuse the same three columns for span,
                // filter and "-", which matches the "or span" and "or filter" captions in Init.
                if (infoListViewMeasurement.getMeasDataType(lvi) != Probes.DataType.DataTypeFrequency2ch)
                {
                    
                    // TimeNumberFormatProvider formats the interval through the "t" format code.
                    lvi.SubItems.Add(String.Format(new TimeNumberFormatProvider(), "{0:t}", infoListViewMeasurement.getMeasAvgInterval(lvi)));

                    if (infoListViewMeasurement.getMeasSamplingMode(lvi) == Probes.SamplingMode.Spatial)
                    {
                        lvi.SubItems.Add(Properties.Resources.spatial);
                    }
                    else
                    {
                        // Any averaging type other than Sliding is shown as fixed.
                        if (infoListViewMeasurement.getAvgTypeMode(lvi) == Probes.AvgType.Sliding)
                            lvi.SubItems.Add(Properties.Resources.sliding);
                        else
                            lvi.SubItems.Add(Properties.Resources.fixe);
                    }
                    lvi.SubItems.Add(String.Format(new TimeNumberFormatProvider(), "{0:t}", infoListViewMeasurement.getMeasLogInterval(lvi)));
                }
                else
                {
                    lvi.SubItems.Add(String.Format(new FrequencyFormatProvider(), "{0:f}", ((infoListViewMeasurement)lvi.Tag).span));
                    lvi.SubItems.Add(String.Format(new FrequencyFormatProvider(), "{0:f}", ((infoListViewMeasurement)lvi.Tag).filter));
                    //log interval not displayed, only for Peak Spectrum
                    lvi.SubItems.Add("-");
                }
                // The max-hold text is always added. The column is widened only when the row has
                // max hold enabled.
                MaxHoldColumn maxHoldCol =((infoListViewMeasurement)lvi.Tag).maxHold;
                lvi.SubItems.Add(maxHoldCol.ToString());
                if (maxHoldCol.enabled)
                {
                    listViewMeasurement.Columns["is_max_hold"].Width = 60;
                }
                // A working frequency is stored and shown only when it parses as Int64 and is 0 or
                // more. Otherwise the cell is empty but still added, which keeps the later cells
                // in their columns.
                if (_measurementDataTable.Columns.Contains("correction_freq"))
                {
                    Int64 wf;
                    if (Int64.TryParse(_measurementDataTable.Rows[datarow]["correction_freq"].ToString(), out wf) && wf >= 0)
                    {
                        ((infoListViewMeasurement)lvi.Tag).workingFrequency = wf;
                        lvi.SubItems.Add(String.Format(new FrequencyFormatProvider(), "{0:f}", wf));
                        listViewMeasurement.Columns["correction_freq"].Width = 100;
                    }
                    else
                    {
                        lvi.SubItems.Add("");
                    }
                }
                else
                {
                    lvi.SubItems.Add("");
                }
                //switchable limit value
                string unitLimitStr = String.Empty;
                // The switchable limit prefers the value already converted by the firmware, shown
                // with the unit stored next to it. When that is missing, the raw value is
                // converted here, using a unit derived from the row's field and units. A negative
                // or unparsable value in both places leaves the cell empty.
                int unitLimitInt = -1;
                bool limitValueCompleted = false;
                double limitValue;
                Field fieldBound;
                Units unitBound;
                if (_measurementDataTable.Columns.Contains("sw_ref_limit_value_converted") &&
                    Double.TryParse(_measurementDataTable.Rows[datarow]["sw_ref_limit_value_converted"].ToString(),
                        System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out limitValue) &&
                    limitValue >= 0 &&
                    _measurementDataTable.Columns.Contains("sw_ref_level_unit") &&
                     Int32.TryParse(_measurementDataTable.Rows[datarow]["sw_ref_level_unit"].ToString(), out unitLimitInt))
                {
                    // Only the number of decimals is adjusted here. The value stays in the unit
                    // read from sw_ref_level_unit.
                    limitValue = FieldUnits.RoundDecimalsGivenValue(limitValue);
                    unitBound = (Units)unitLimitInt;
                    unitLimitStr = FieldUnits.GetUnitString(unitBound);
                    lvi.SubItems.Add(String.Format("{0} {1}",
                                limitValue.ToString(), unitLimitStr));
                    limitValueCompleted = true;
                }
                else if (_measurementDataTable.Columns.Contains("sw_ref_limit_value") &&
                    Double.TryParse(_measurementDataTable.Rows[datarow]["sw_ref_limit_value"].ToString(),
                        System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out limitValue) &&
                    limitValue >= 0)
                {
                    //if we don't have the coverted values from firmware, we try to calculate them     
                    //calc default units
                    fieldBound = (Field)((infoListViewMeasurement)lvi.Tag).field;
                    unitBound = ((infoListViewMeasurement)lvi.Tag).units;
                    // The magnitude that picks the default unit is chosen as follows: flux units
                    // give Decimal, otherwise the E field gives High and the H field gives Low,
                    // and anything else stays Peak.
                    Magnitude mag = Magnitude.Peak;
                    if (unitBound == Units.Flux || unitBound == Units.LinearFlux)
                    {
                        mag = Magnitude.Decimal;
                    }
                    else if (fieldBound == Field.E)
                    {
                        mag = Magnitude.High;
                    }
                    else if (fieldBound == Field.H)
                    {
                        mag = Magnitude.Low;
                    }

                    // If no default unit exists for that field and magnitude, the value is shown
                    // unconverted and followed by "?".
                    if (FieldUnits.GetDefaultUnit(fieldBound, mag, out unitBound))
                    {
                        unitLimitStr = FieldUnits.GetUnitString(unitBound);
                        limitValue = FieldUnits.convertFieldFromDefaultUnit(limitValue, unitBound);
                    }
                    else
                    {
                        unitLimitStr = "?";
                    }
                    lvi.SubItems.Add(String.Format("{0} {1}",
                                limitValue.ToString(), unitLimitStr));
                    limitValueCompleted = true;
                }
                // The limit column is widened when either branch produced a value. Otherwise an
                // empty cell keeps the column positions.
                if (limitValueCompleted)
                {
                    listViewMeasurement.Columns["sw_ref_limit_value"].Width = 100;
                }
                else
                    lvi.SubItems.Add("");


                // correction_on is compared as the text "1". On sets correctionFactor and widens
                // the column, while a missing column shows Off.
                if (_measurementDataTable.Columns.Contains("correction_on"))
                {
                    if ((string)_measurementDataTable.Rows[datarow]["correction_on"] == "1")
                    {
                        ((infoListViewMeasurement)lvi.Tag).correctionFactor = true;
                        lvi.SubItems.Add("On");
                        listViewMeasurement.Columns["correction_on"].Width = 100;
                    }
                    else
                    {
                        lvi.SubItems.Add("Off");
                    }
                }
                else
                {
                    lvi.SubItems.Add("Off");
                }

                // Here fastRMS is set on the tag, and listViewMeasurementSelectLine later passes
                // it to GUI_chartInitTemporal.
                if (_measurementDataTable.Columns.Contains("is_fast_rms"))
                {
                    if ((string)_measurementDataTable.Rows[datarow]["is_fast_rms"] == "1")
                    {
                        ((infoListViewMeasurement)lvi.Tag).fastRMS = true;
                        lvi.SubItems.Add("On");
                        listViewMeasurement.Columns["is_fast_rms"].Width = 100;
                    }
                    else
                    {
                        lvi.SubItems.Add("Off");
                    }
                }
                else    //old database
                {
                    lvi.SubItems.Add("Off");
                }
                
                // After the loop, if a recorded row index is within range, one count request is
                // sent for that row's measurement id with a 15000 timeout, and
                // OnMeasureSamplesNumberComplete receives the result.
                listViewMeasurement.Items.Add(lvi);
            }
             //query amount samples for series with null samples
             if (_measurementDataTable.Rows.Count > 0 && 
                 _indexItemListViewMeasurementToGetSamplesInformation < _measurementDataTable.Rows.Count &&
                 _indexItemListViewMeasurementToGetSamplesInformation >= 0)
                _smp.user_data.GetCountSamples(infoListViewMeasurement.getMeasId(listViewMeasurement.Items[_indexItemListViewMeasurementToGetSamplesInformation]),
                    OnMeasureSamplesNumberComplete, 15000);             
        }


        /// <summary>
        /// The hit test uses the current mouse position converted to list coordinates, not
        /// e.Location. Clicks on the checkbox column, right clicks and clicks made while a download
        /// is running are ignored.
        /// </summary>
        private void listViewMeasurement_MouseDown(Object sender, MouseEventArgs e)
        {
            Point pt = ((ListView)sender).PointToClient(Control.MousePosition);
            ListViewHitTestInfo hit = ((ListView)sender).HitTest(pt);
            if (hit.Item == null) return;
            // IndexOf gives the subitem position in the row, where 0 is the Text and checkbox
            // column.
            int col = hit.Item.SubItems.IndexOf(hit.SubItem);
            int row = hit.Item.Index;
            //if not click on check arror
            if (col == 0)
            {
                return;
            }
            if (e.Button == MouseButtons.Right)
            {
                return;
            }
            //test download
            if (_MeasurementDownloadInProgress)
            {
                return;
            }
            // The list is disabled before the selection runs, so a second click cannot start
            // another selection while samples are being fetched.
            listViewMeasurement.Enabled = false;
            listViewMeasurementSelectLine(row);

        }

        /// <summary>
        /// Marks the row, stores it in the shared selection fields read by the sample callbacks,
        /// and prepares the chart. It then either shows the cached samples or fetches the count,
        /// extra statistics and samples from the device.
        /// </summary>
        private void listViewMeasurementSelectLine(int lineIndex)
        {

            listViewMeasurement.Items[lineIndex].Selected = true;
            listViewMeasurement.Select();
            listViewMeasurement.EnsureVisible(lineIndex);
            infoListViewMeasurement measurementInfo =
                (infoListViewMeasurement)listViewMeasurement.Items[lineIndex].Tag;

            this.useWaitCursor(true);
            _cancelGetSample = false;
            panelValuesHeader.Visible = true;

            //prepare chart: prepare the axis, linear log
            _ItemMeasureSelectedIndex = lineIndex;
            _ItemMeasureSelected = listViewMeasurement.Items[lineIndex];
            _ItemMeasureSelectedTag = (infoListViewMeasurement)_ItemMeasureSelected.Tag;
            // The chart is chosen by measurement kind: a frequency chart for two-channel FFT rows,
            // a spatial column chart for spatial rows, and a temporal chart, using the peak flag
            // and fastRMS, for the rest.
            if (infoListViewMeasurement.getMeasDataType(_ItemMeasureSelected) != Probes.DataType.DataTypeFrequency2ch)
            {
                if (infoListViewMeasurement.getMeasSamplingMode(_ItemMeasureSelected) == Probes.SamplingMode.Spatial)
                {
                    GUI_chartInitSpatial(infoListViewMeasurement.isPeakValuePrincipalValue(_ItemMeasureSelected),
                        FieldUnits.GetUnitString(((infoListViewMeasurement)_ItemMeasureSelected.Tag).units));
                }
                else
                {
                    GUI_chartInitTemporal(infoListViewMeasurement.isPeakValuePrincipalValue(_ItemMeasureSelected),
                        measurementInfo.fastRMS);
                    
                }
                
            }
            else
            {
                GUI_chartInitFrequency();
            }

            //check the casn already downloaded, no need to re-download
            

            if (this.measurementIsCompletelyDownloaded(_ItemMeasureSelectedIndex))
            {
                FillSampleHeaderSafe();
                dataGridSamplesClear();
                dataGridSamplesFill(_SamplesTable[_ItemMeasureSelectedIndex]);
                chartUpdate(_SamplesTable[_ItemMeasureSelectedIndex]);
                this.useWaitCursor(false);
                listViewMeasurement.Enabled = true;
                return;
            }
            // Without a connection nothing is downloaded. The list is re-enabled, and the message
            // box uses a new topmost form as owner so it appears on top.
            if (!_smp.comms.is_connected)
            {

                listViewMeasurement.Enabled = true;

                MessageBox.Show(new Form() { TopMost = true },
                    Properties.Resources.please_connect_unit_to_download_samples);
                this.useWaitCursor(false);
                return;
            }
            // A count of -1 means it was never read, so the device is asked for it. The loop below
            // then pumps the message queue with DoEvents every 10 ms until
            // OnSingleMeasureSamplesNumberComplete stores the count in the tag.
            if (((infoListViewMeasurement)_ItemMeasureSelected.Tag).samples == -1)  //not query yet
            {
                _smp.user_data.GetCountSamples(infoListViewMeasurement.getMeasId(_ItemMeasureSelected),
                    OnSingleMeasureSamplesNumberComplete, 15000);
            }
            while (((infoListViewMeasurement)_ItemMeasureSelected.Tag).samples == -1)
            {
                Application.DoEvents();
                Waiter.BlockingWait(10);
            }
            // When the last sample id is still -1 and the firmware supports measurement
            // statistics, a blocking stats command runs with a 120000 timeout, and a splash screen
            // is shown when there are more than 100 samples. Otherwise the best GPS sample is
            // requested if its precision is still Double.MaxValue, and the last average is
            // requested if it is NaN.
            if (measurementInfo.sample_last_id == -1 &&
                _smp.system.fw_version >= Smp.Smp2Specs.FEATURE_MEASUREMENT_STATS )
            {
                if ( measurementInfo.samples >100)
                {
                    SplashScreen.SplashScreen.ShowSplashScreen();
                    SplashScreen.SplashScreen.SetStatus("Please wait while updating this measurement in the database.");
                }
                // The device system is locked around the blocking operation and unlocked once
                // RunBlocking returns.
                _smp.system.Lock();
                new Smp.DeviceOperation(new Smp2Commands.CommandGetMeasureStats((long)measurementInfo.id, 120000), _smp.comms).RunBlocking();
                _smp.system.Unlock();
                SplashScreen.SplashScreen.CloseForm(); 
            }
            else
            {
                //we want the gps exact position
                if (measurementInfo.precision == Double.MaxValue && measurementInfo.gps_best_sample_id  >= 0 &&
                    _smp.system.fw_version >= Smp.Smp2Specs.FEATURE_GPS_BEST_ID_OK)
                {
                    _smp.user_data.GetGPSSamplebyId(measurementInfo.gps_best_sample_id, OnQuerybestGPSSampleComplete, 2000);
                }
                if (Double.IsNaN( measurementInfo.lastAvg))
                { 
                    _smp.user_data.GetLastAvgSamplesbyId(measurementInfo.sample_last_id, OnQueryLastSampleComplete, 2000);
                }
            }


            // The flag is set before the request so MouseDown ignores clicks during the download.
            // The cache slot is emptied so that measurementIsCompletelyDownloaded reports false
            // until new rows arrive. Samples are then requested from offset "0", and
            // OnQuerySamplesComplete receives them.
            _MeasurementDownloadInProgress = true;
            FillSampleHeaderSafe();
            _SamplesTable[_ItemMeasureSelectedIndex] = null;
            dataGridSamplesClear();
            _smp.user_data.GetSamples(infoListViewMeasurement.getMeasId(_ItemMeasureSelected), "0", OnQuerySamplesComplete, 2000, 0);
        }

        /// <summary>
        /// Returns the display unit stored in the item's tag, so the item must be one built by
        /// GUI_ListViewMeasurementFill.
        /// </summary>
        private Units getUnits(ListViewItem item)
        {
            return ((infoListViewMeasurement)item.Tag).units;
        }


        /// <summary>
        /// Returns false while the cached table is null. A two-channel FFT row is complete when it
        /// has exactly samples - 1 rows, for example 1 row when samples is 2. Any row is complete
        /// when it has at least as many rows as samples, for example 250 rows when samples is 250.
        /// </summary>
        private bool measurementIsCompletelyDownloaded(int index)
        {
            ListView.ListViewItemCollection lvic = Utils.GuiUtils.GetListViewItems(this.listViewMeasurement);
            
            if (_SamplesTable[index] == null)
            {
                return false;
            }
            
            if (((infoListViewMeasurement)lvic[index].Tag).data_type == Probes.DataType.DataTypeFrequency2ch && _SamplesTable[index].Rows.Count == ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).samples - 1)    //is fft spectrum
            {
                //only 1 getsamples for fft spectrum,              
                return true;
            }
            return (_SamplesTable[index].Rows.Count >= ((infoListViewMeasurement)lvic[index].Tag).samples);      //1 more that max sample we got, fine
        }


        #region -- menu --

        /// <summary>
        /// The close-confirmation handler is detached while the settings dialog is open and
        /// attached again after ShowDialog returns, even if it was not attached before.
        /// </summary>
        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Settings frmPopup = new Settings();
            this.FormClosing -= new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosingPopUp);
            frmPopup.ShowDialog(this);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosingPopUp);
        }

        /// <summary>
        /// Asks before the main form closes. Yes suspends layout and lets the close go on; No
        /// cancels it. The new topmost form keeps the message box above other windows.
        /// </summary>
        private void OnFormClosingPopUp(Object sender, FormClosingEventArgs e)
        {
           String prompt = Properties.Resources.confirm_app_close;
            String tittle = Properties.Resources.confirm_app_close_title;
            if (MessageBox.Show(new Form() { TopMost = true }, prompt, tittle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                SuspendLayout();
            }
            else
                e.Cancel = true;
        }


        #endregion
        #region -- GUI helpers --


        /// <summary>
        /// Empties the live chart's series and clears the live spectrum viewer.
        /// </summary>
        private void GUI_ClearLiveCharts()
        {
            GUI_chartClear(chartLive);
            this.spectrumAveragerViewerControl_Live.Clear();
        }

        /// <summary>
        /// Points are removed from the last one down while updates are suspended, and each series
        /// is resumed afterwards. Any exception is reported through ReportProblem and is not passed
        /// on to the caller.
        /// </summary>
        private void GUI_chartClear(System.Windows.Forms.DataVisualization.Charting.Chart chart)
        {
            try
            {
                foreach (System.Windows.Forms.DataVisualization.Charting.Series s in chart.Series)
                {
                    s.Points.SuspendUpdates();
                    while (s.Points.Count > 0)
                        s.Points.RemoveAt(s.Points.Count - 1);
                    s.Points.ResumeUpdates();
                }
            }
            catch (Exception ee) { Utils.ExceptionUtils.ReportProblem(ee); }
        }

        /// <summary>
        /// Sets chart1 up for a spatial measurement. It hides the FFT axis list and adds one column
        /// series, keyed "t_p" when peak values are principal and "t" otherwise. It then adds a
        /// thick "t_avg" line for the average and sets a linear numeric X axis starting at 0,
        /// before the shared setup in GUI_chartInitCommun.
        /// </summary>
        private void GUI_chartInitSpatial(bool peakValue, String units)
        {
            checkedListBoxFFTAxes.Visible = false;
            this.chart1.Series.Clear();
            //For spatial measurement, val = field value
            if (peakValue)
            {
                Utils.GuiUtils.chartAddSerie(this.chart1, "t_p", Properties.Resources.peak + " " + units,
                    System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double);
                this.chart1.Series["t_p"].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Column;
            }
            else
            {
                Utils.GuiUtils.chartAddSerie(this.chart1, "t", Properties.Resources.Field + " " + units,
                    System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double);
                this.chart1.Series["t"].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Column;
            }

            Utils.GuiUtils.chartAddSerie(this.chart1, "t_avg", Properties.Resources.Average + " " + units,
                System.Windows.Forms.DataVisualization.Charting.ChartValueType.Double);
            this.chart1.Series["t_avg"].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine;
            this.chart1.Series["t_avg"].BorderWidth = 5;
            // Format "0" shows the X labels, which are sample positions, as whole numbers.
            this.chart1.ChartAreas[0].AxisX.LabelStyle.Format = "0";     //convert in [0...) 
            this.chart1.ChartAreas[0].AxisX.Interval = Double.NaN;        
            this.chart1.ChartAreas[0].AxisX.IntervalType = System.Windows.Forms.DataVisualization.Charting.DateTimeIntervalType.Number;
            this.chart1.ChartAreas[0].AxisX.Minimum = 0;
            // A NaN maximum and interval let the axis scale itself, so the full range is restored
            // after zooming.
            this.chart1.ChartAreas[0].AxisX.Maximum = Double.NaN;        //for zoom-unzoom
            this.chart1.ChartAreas[0].AxisY.LabelStyle.Format = "g";
            this.chart1.ChartAreas[0].AxisY.IsLogarithmic = false;
            GUI_chartInitCommun();
        }

        #endregion
    }
}
