/*
 * Converts measurement rows whose cells hold text into the typed per-measurement sample tables and
 * feeds the chart from them. SamplesTableAddData appends one batch to _SamplesTable[index]. For
 * time-domain or spatial measurements it numbers and timestamps each epoch, converts fields to the
 * measurement's units, and updates min, max, the spatial average and the best GPS fix. For spectra
 * it stores frequency bins and per-axis values, and reads a summary row into peak and RMS values.
 * All of these results are written onto the list item's Tag. Points can be drawn as rows arrive,
 * or later by chartUpdate, which replots a filled table for the selected measurement.
 * getDoubleInvariant and getInt parse text cells, and chartUpdateAxesChoice restores the saved FFT
 * axis choice.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Globalization;
using Microsoft.Win32;

using Smp;
using ProbeSpecs;
using static ProbeSpecs.Probes;
using Physics;
using Utils;
using System.Drawing.Printing;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Security;
using System.Security.Permissions;
using GeoLoc;
using System.IO.Compression;

namespace SMP2_reader
{
    public partial class Smp2Reader : Form
    {
        /// <summary>
        /// Add DataTable of samples to a SamplesTable of index 'index'
        /// </summary>
        /// <param name="dataToAdd">DataTable to add at SamplesTable</param>
        /// <param name="index">Index of the measurement</param>
        /// <param name="updateChart">Do not update the chart if more points need to be added.</param>
        private void SamplesTableAddData(DataTable dataToAdd, int index, bool updateChart)
        {
            //if spectrum data - a particularity is x instead of t
            // with rows "f" rather than "date" - so different code
            double value;
            DataTable dt;
            int id_num; // epoch index
            DateTime date; // epoch date-time

            double logInterval = 0; // log interval in seconds
            // meas is read here only for init_time and log_interval_second; every later read or
            // update of the measurement state recasts the list item's Tag.
            infoListViewMeasurement meas = (infoListViewMeasurement)listViewMeasurement.Items[index].Tag;

            // The table is created on the first batch; later batches continue from its row count,
            // so ids and timestamps carry on across calls instead of restarting at zero.
            if (_SamplesTable[index] == null)
            {
                SamplesTableInit(index);
                id_num = 0;
            }
            else
            {
                id_num = _SamplesTable[index].Rows.Count;
            }
            dt = _SamplesTable[index];

            date = meas.init_time;
            // Epoch n is later stamped date + n*logInterval; e.g. init_time 10:00:00 with both
            // intervals at 10 s gives id_num 3 the time 10:00:40.
            date = date.Add(TimeSpan.FromSeconds(meas.log_interval_second)); //date of the next epoch after init
            if (infoListViewMeasurement.getMeasDataType(listViewMeasurement.Items[index]) != DataType.SPECTRUM)
            {
                //------If not spectrum ---------
                logInterval = infoListViewMeasurement.getMeasLogInterval(listViewMeasurement.Items[index]);
                // An empty batch, or one whose first row has fewer than 5 fields, leaves the table
                // unchanged, though SamplesTableInit may already have created it above.
                if (dataToAdd.Rows.Count == 0) return;
                if (dataToAdd.Rows[0].ItemArray.Length < 5) return;
                foreach (DataRow row in dataToAdd.Rows)
                {
                    // Position in newRow for columns written by index; each case that writes by
                    // position advances it once.
                    int indexValue = 0;
                    DataRow newRow = dt.NewRow();

                    double t_value = double.NaN;
                    double t_avw_value = double.NaN;
                    double t_p_value = double.NaN;
                    // Timestamp for this epoch; id_num is the zero-based epoch index, so the first
                    // row of an empty table gets date itself, one interval after init_time.
                    DateTime predatetime = date.AddSeconds(logInterval * id_num);
                    foreach (DataColumn column in dt.Columns)
                    {
                        switch (column.ColumnName)
                        {
                            case "id":
                            case "point":
                                // The displayed id is one-based, so id_num 0 is shown as 1.
                                newRow[indexValue++] = id_num + 1;
                                break;
                            case "date":
                                newRow[indexValue++] = predatetime;
                                break;
                            case "t":
                            case "t_avg":
                            case "x":
                            case "y":
                            case "z":
                            case "px":
                            case "py":
                            case "pz":
                            case "t_p":
                                // Field values arrive as text in the default unit; each one that
                                // parses is converted to the unit chosen for this measurement
                                // before it is stored.
                                if (getDoubleInvariant(row[column.ColumnName], out value))
                                {
                                    newRow[indexValue] = FieldUnits.convertFieldFromDefaultUnit(value, getUnits(listViewMeasurement.Items[index]));
                                    // The column becomes writable when this row has a value and
                                    // read-only when it does not, so the last row of the batch
                                    // decides the column's state.
                                    dt.Columns[column.ColumnName].ReadOnly = false;
                                    if (column.ColumnName == "t")
                                    {
                                        t_value = (double)newRow[indexValue];
                                        // In spatial mode the t column also builds lastAvg over
                                        // the whole measurement, using the raw default-unit value
                                        // and converting only once at the end.
                                        if (infoListViewMeasurement.getMeasSamplingMode(listViewMeasurement.Items[index]) == SamplingMode.SPATIAL)
                                        {
                                            int maxEpochPerMeas = ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).samples;
                                            // The first epoch resets the running average, so a
                                            // measurement refilled from an empty table starts from
                                            // zero.
                                            if (id_num == 0)
                                                ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).lastAvg = 0;
                                            // Probes without the arithmetic-mean feature
                                            // accumulate value²/N for an RMS, the others
                                            // accumulate value/N; with N = 4 and values 1, 2, 3, 4
                                            // this gives 30/4 = 7.5 (RMS √7.5 ≈ 2.74) or 10/4 =
                                            // 2.5.
                                            if (!ProbeFeatures.hasFeatureArithmeticMean(((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).probeType, ProbeNumbering.Id.F1, ProbeNumbering.Id.F1))
                                                ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).lastAvg += ((value * value) / maxEpochPerMeas);
                                            else
                                                ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).lastAvg += (value / maxEpochPerMeas);
                                            // The average is final only at the last epoch (id_num
                                            // = samples − 1): the RMS sum takes its square root
                                            // there, and then the result is converted to the
                                            // measurement's unit.
                                            if (id_num == maxEpochPerMeas - 1)
                                            {
                                                if (!ProbeFeatures.hasFeatureArithmeticMean(((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).probeType, ProbeNumbering.Id.F1, ProbeNumbering.Id.F1))
                                                    ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).lastAvg = Math.Sqrt(((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).lastAvg);
                                                ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).lastAvg = FieldUnits.convertFieldFromDefaultUnit(((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).lastAvg, getUnits(listViewMeasurement.Items[index]));
                                            }
                                        }
                                    }
                                    else
                                        if (column.ColumnName == "t_p")
                                            t_p_value = (double)newRow[indexValue];
                                        else
                                            if (column.ColumnName == "t_avg")
                                                t_avw_value = (double)newRow[indexValue];
                                }
                                else
                                {
                                    // An unparsable field is stored as DBNull; the matching local
                                    // t value stays NaN for the min/max and chart steps.
                                    newRow[indexValue] = DBNull.Value;
                                    dt.Columns[column.ColumnName].ReadOnly = true;
                                }
                                indexValue++;
                                break;
                            case "h":
                                if (getDoubleInvariant(row[column.ColumnName], out value))
                                {
                                    if (_heightInFeet)
                                    {
                                        // Heights arrive in metres and are shown in feet when the
                                        // form's _heightInFeet flag is set; either way they are
                                        // rounded to 2 decimals.
                                        value = HeightInFeetFromMeter(value);
                                    }
                                    newRow[indexValue++] = Math.Round(value, 2);
                                }
                                else
                                {
                                    newRow[indexValue++] = DBNull.Value;
                                }
                                break;
                            case "la":
                            case "lo":
                                // The format specifier is "g" followed by the column name and the
                                // GPS_format setting, so the provider receives both which
                                // coordinate it formats and the chosen style.
                                GPSFormatProvider fmt = new GPSFormatProvider();
                                if (getDoubleInvariant(row[column.ColumnName], out value))
                                {
                                    // la and lo hold display strings, while the numeric copies
                                    // live in laDouble and loDouble.
                                    newRow[indexValue++] = string.Format(fmt, "{0:g" + column.ColumnName + SMP2_reader.Properties.Settings.Default.GPS_format + "}", value);
                                }
                                else
                                {
                                    newRow[indexValue++] = DBNull.Value;
                                }
                                break;
                            case "laDouble":
                            case "loDouble":
                                // laDouble and loDouble read the source la or lo column by
                                // dropping "Double" from the name, so the text and numeric forms
                                // come from the same value.
                                if (getDoubleInvariant(row[column.ColumnName.Replace("Double", "")], out value))
                                {
                                    newRow[indexValue++] = value;
                                }
                                else
                                {
                                    newRow[indexValue++] = DBNull.Value;
                                }
                                break;
                            case "pdop":
                                if (getDoubleInvariant(row[column.ColumnName], out value))
                                {
                                    newRow[indexValue++] = value;
                                    // A fix replaces the stored position only if its pdop is lower
                                    // than the stored precision, and only once laDouble, loDouble
                                    // and h are already filled in this row, which requires those
                                    // columns to come before pdop in the table.
                                    if (((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).precision > value
                                        && !newRow.IsNull("laDouble") && !newRow.IsNull("loDouble") && !newRow.IsNull("h"))
                                    {
                                        //we keep last x,y,z (become un epoch dependant)
                                        ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).latitude = (double)newRow["laDouble"];
                                        ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).longitude = (double)newRow["loDouble"];
                                        ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).height = Math.Round((double)newRow["h"], 2);
                                        ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).precision = value;
                                    }
                                }
                                else
                                {
                                    newRow[indexValue++] = DBNull.Value;
                                }
                                break;
                            case "unit":
                                // The unit label is written by name from the measurement's units.
                                newRow["unit"] = FieldUnits.GetUnitString(((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).units);
                                break;
                            default:
                                // Any other column is copied as a plain number, or as DBNull when
                                // it does not parse.
                                if (getDoubleInvariant(row[column.ColumnName], out value))
                                {
                                    newRow[indexValue++] = value;
                                }
                                else
                                {
                                    newRow[indexValue++] = DBNull.Value;
                                }
                                break;
                        }
                    }

                    //take the peak value only for the chart
                    if (infoListViewMeasurement.isPeakValuePrincipalValue(listViewMeasurement.Items[index]))
                    {
                        // A NaN value fails both comparisons, so rows without a value leave min
                        // and max untouched.
                        if (t_p_value < ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).min)
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).min = t_p_value;
                        if (t_p_value > ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).max)
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).max = t_p_value;
                        if (updateChart)
                        {
                            if (infoListViewMeasurement.getMeasSamplingMode(listViewMeasurement.Items[index]) == SamplingMode.SPATIAL)
                            {
                                GuiUtils.chartAddPointInSerie(chart1, "t_p", id_num + 1, t_p_value);
                                // The bar colour cycles through the palette by id_num modulo
                                // (Count − 1); e.g. with 5 colours, epoch 6 uses entry 6 % 4 = 2.
                                GuiUtils.chartSetColorPoint(chart1, "t_p", id_num, ColorTranslator.FromHtml(Smp2Specs.SpatialChartColumnsColors[id_num % (Smp2Specs.SpatialChartColumnsColors.Count - 1)]));
                            }
                            else
                            {
                                GuiUtils.chartAddPointInSerie(chart1, "t_p", predatetime, t_p_value);
                                GuiUtils.chartAddPointInSerie(chart1, "t", predatetime, t_value);
                            }
                        }
                    }
                    else
                    {
                        if (t_value < ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).min)
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).min = t_value;
                        if (t_value > ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).max)
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).max = t_value;
                        if (updateChart)
                        {
                            if (infoListViewMeasurement.getMeasSamplingMode(listViewMeasurement.Items[index]) == SamplingMode.SPATIAL)
                            {
                                GuiUtils.chartAddPointInSerie(chart1, "t", id_num + 1, t_value);
                                GuiUtils.chartSetColorPoint(chart1, "t", id_num, ColorTranslator.FromHtml(Smp2Specs.SpatialChartColumnsColors[id_num % (Smp2Specs.SpatialChartColumnsColors.Count - 1)]));
                            }
                            else
                            {
                                GuiUtils.chartAddPointInSerie(chart1, "t", predatetime, t_value);
                                // t_avg is plotted only when the row carried a t_avg value.
                                if (!double.IsNaN(t_avw_value))
                                    GuiUtils.chartAddPointInSerie(chart1, "t_avg", predatetime, t_avw_value);
                            }
                        }
                    }
                    // After the last spatial epoch a flat t_avg line is drawn across all bars;
                    // with 10 samples the bars sit at x = 1..10, the line runs from 0 to 11, and
                    // the axis maximum becomes 11.
                    if (updateChart)
                        if (infoListViewMeasurement.getMeasSamplingMode(listViewMeasurement.Items[index]) == SamplingMode.SPATIAL)
                            if (id_num == ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).samples - 1)
                            {
                                GuiUtils.chartAddPointInSerie(chart1, "t_avg", 0, ((infoListViewMeasurement)_ItemMeasureSelected.Tag).lastAvg);
                                GuiUtils.chartAddPointInSerie(chart1, "t_avg", id_num + 2, ((infoListViewMeasurement)_ItemMeasureSelected.Tag).lastAvg);
                                chart1.ChartAreas[0].AxisX.Maximum = id_num + 2;
                            }

                    // A row the table rejects is dropped without notice, but id_num still advances
                    // below, so later epochs keep their time slots.
                    try
                    {
                        dt.Rows.Add(newRow);
                    }
                    catch
                    {
                    }
                    id_num++;
                }
            }
            else //---------Spectrum - if spectrum DataType == 1
            {
                // The spectrum branch applies the same empty-batch and short-row check as the
                // time-domain branch.
                if (dataToAdd.Rows.Count == 0 || dataToAdd.Rows[0].ItemArray.Length < 5) return;
                double res;
                // Bin width from the span and sample count, used for rows that carry no frequency.
                res = WP10_common.getBinResolution(
                ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).span,
                ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).samples);
                foreach (DataRow row in dataToAdd.Rows)
                {
                    double frequency;
                    double x = 0, y = 0, z = 0;
                    // Without a parsable f, the frequency is derived from the bin index before it
                    // is incremented; e.g. res 10 and id_num 5 give 50.
                    if (getDoubleInvariant(row["f"], out value))
                    {
                        frequency = value;
                    }
                    else
                    {
                        frequency = id_num * res;
                    }
                    id_num++;
                    // A frequency of −1 marks the summary row; its t_p, px, py and pz values
                    // become the FFT peak values and its t, x, y and z values become the RMS
                    // values, each converted to the measurement's unit, or 0 when missing.
                    if (frequency == -1)
                    { //read data for last epoch (special)
                        if (getDoubleInvariant(row["t_p"], out value))
                        {
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).FFTpeakValue = FieldUnits.convertFieldFromDefaultUnit(value, getUnits(listViewMeasurement.Items[index]));
                        }
                        else
                        {
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).FFTpeakValue = 0;
                        }
                        if (getDoubleInvariant(row["px"], out value))
                        {
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).FFTpeakXValue = FieldUnits.convertFieldFromDefaultUnit(value, getUnits(listViewMeasurement.Items[index]));
                        }
                        else
                        {
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).FFTpeakXValue = 0;
                        }
                        if (getDoubleInvariant(row["py"], out value))
                        {
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).FFTpeakYValue = FieldUnits.convertFieldFromDefaultUnit(value, getUnits(listViewMeasurement.Items[index]));
                        }
                        else
                        {
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).FFTpeakYValue = 0;
                        }
                        if (getDoubleInvariant(row["pz"], out value))
                        {
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).FFTpeakZValue = FieldUnits.convertFieldFromDefaultUnit(value, getUnits(listViewMeasurement.Items[index]));
                        }
                        else
                        {
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).FFTpeakZValue = 0;
                        }
                        if (getDoubleInvariant(row["t"], out value))
                        {
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).FFTrmsValue = FieldUnits.convertFieldFromDefaultUnit(value, getUnits(listViewMeasurement.Items[index]));
                        }
                        else
                        {
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).FFTrmsValue = 0;
                        }
                        if (getDoubleInvariant(row["x"], out value))
                        {
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).FFTrmsXValue = FieldUnits.convertFieldFromDefaultUnit(value, getUnits(listViewMeasurement.Items[index]));
                        }
                        else
                        {
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).FFTrmsXValue = 0;
                        }
                        if (getDoubleInvariant(row["y"], out value))
                        {
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).FFTrmsYValue = FieldUnits.convertFieldFromDefaultUnit(value, getUnits(listViewMeasurement.Items[index]));
                        }
                        else
                        {
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).FFTrmsYValue = 0;
                        }
                        if (getDoubleInvariant(row["z"], out value))
                        {
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).FFTrmsZValue = FieldUnits.convertFieldFromDefaultUnit(value, getUnits(listViewMeasurement.Items[index]));
                        }
                        else
                        {
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).FFTrmsZValue = 0;
                        }
                    }
                    else
                    {
                        // For PBP5 probes the bins whose incremented index is below 3 are not
                        // stored and each lowers samples by one; starting from an empty table,
                        // these are the first two bins.
                        if (((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).probeType == ProbeType.PBP5 && id_num < 3)
                        {
                            ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).samples--;
                        }
                        else
                        {
                            DataRow newRow = dt.NewRow();
                            int indexValue = 0;
                            double total;
                            // Frequency is written to the first column and the total to the second
                            // by position; the unit label is written by name.
                            newRow[indexValue++] = frequency;
                            newRow["unit"] = FieldUnits.GetUnitString(((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).units);
                            total = 0;
                            if (getDoubleInvariant(row["t"], out value))
                            {
                                total = FieldUnits.convertFieldFromDefaultUnit(value, getUnits(listViewMeasurement.Items[index]));
                            }
                            // A total that is missing, zero or negative is stored as 0.000001, so
                            // stored totals are always strictly positive.
                            if (total <= 0) total = 0.000001;
                            newRow[indexValue++] = total;
                            //if channel
                            if (getDoubleInvariant(row["x"], out value))
                            {

                                if (getDoubleInvariant(row["x"], out value))
                                {
                                    x = value;
                                }
                                if (getDoubleInvariant(row["y"], out value))
                                {
                                    y = value;
                                }
                                if (getDoubleInvariant(row["z"], out value))
                                {
                                    z = value;
                                }
                                // Axis values are floored at 0.000001 in the default unit, before
                                // conversion, so a parsed axis is never stored as zero or below.
                                if (x <= 0) x = 0.000001;
                                if (y <= 0) y = 0.000001;
                                if (z <= 0) z = 0.000001;
                                x = FieldUnits.convertFieldFromDefaultUnit(x, getUnits(listViewMeasurement.Items[index]));
                                newRow["x"] = x;
                                dt.Columns["x"].ReadOnly = false;
                                y = FieldUnits.convertFieldFromDefaultUnit(y, getUnits(listViewMeasurement.Items[index]));
                                newRow["y"] = y;
                                dt.Columns["y"].ReadOnly = false;
                                z = FieldUnits.convertFieldFromDefaultUnit(z, getUnits(listViewMeasurement.Items[index]));
                                newRow["z"] = z;
                                dt.Columns["z"].ReadOnly = false;
                            }
                            else
                            {
                                // NaN in x, y and z marks a single-channel spectrum; chartUpdate
                                // checks the first row's x to hide the axis series.
                                newRow["x"] = double.NaN;
                                newRow["y"] = double.NaN;
                                newRow["z"] = double.NaN;
                            }
                            if (total < ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).min)
                                ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).min = total;
                            // The >= test moves maxFrequency to the later bin when two bins share
                            // the maximum total.
                            if (total >= ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).max)
                            {
                                ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).max = total;
                                ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).maxFrequency = frequency;
                            }
                            if (getDoubleInvariant(row["pdop"], out value))
                            {
                                double pdop = value;
                                // Only the first fix is kept, while precision still holds
                                // double.MaxValue; la and lo are stored as raw numbers, and h is
                                // rounded but not converted to feet.
                                if (((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).precision == double.MaxValue)
                                {
                                    //we keep last x,y,z (become un epoch dependant)
                                    if (getDoubleInvariant(row["la"], out value))
                                        ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).latitude = value;
                                    if (getDoubleInvariant(row["lo"], out value))
                                        ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).longitude = value;
                                    if (getDoubleInvariant(row["h"], out value))
                                        ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).height = Math.Round(value, 2);
                                    ((infoListViewMeasurement)listViewMeasurement.Items[index].Tag).precision = pdop;
                                }
                            }
                            // As in the time-domain branch, a rejected row is dropped without
                            // notice.
                            try
                            {
                                dt.Rows.Add(newRow);
                            }
                            catch
                            {
                            }
                            if (updateChart)
                            {
                                GuiUtils.chartAddPointInSerie(chart1, "FFT", frequency, total);
                                // x keeps its initial 0 only when the row had no parsable x,
                                // because parsed values are floored above zero before conversion;
                                // in that case the axis series and the axis selector are hidden.
                                if (x != 0)
                                {
                                    GuiUtils.chartAddPointInSerie(chart1, "x", frequency, x);
                                    GuiUtils.chartAddPointInSerie(chart1, "y", frequency, y);
                                    GuiUtils.chartAddPointInSerie(chart1, "z", frequency, z);
                                }
                                else
                                {
                                    GuiUtils.hideSerie(chart1, "x");
                                    GuiUtils.hideSerie(chart1, "y");
                                    GuiUtils.hideSerie(chart1, "z");
                                    GuiUtils.HideControl(checkedListBoxFFTAxes);
                                }
                            }
                        }
                    }
                }
            }
        }
        //try to parse double with invariant culture, which uses the . separator (like c++, opposed to french and others)
        private bool getDoubleInvariant(object value, out double result)
        {
            bool res = false;
            result = 0;
            // Only strings are parsed; any other object, including DBNull or a boxed double,
            // returns false with result 0.
            if (value is string)
            {
                // NumberStyles.Any also accepts exponents and thousands separators, so with the
                // invariant culture "1e3" gives 1000 and "1,5" gives 15.
                res = double.TryParse((string)value, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
            }
            return res;
        }

        private object getInt(object value)
        {
            // getInt returns a boxed int that is 0 for non-strings, empty strings and text that
            // does not parse, so callers cannot tell a real 0 from a failed parse.
            int result = 0;
            if (value is string)
            {
                if ((string)value == "")
                    result = 0;
                else
                {
                    bool res = int.TryParse((string)value, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
                    if (!res)
                        result = 0;
                }
            }
            return result;
        }

        private void chartUpdate(DataTable dataToDraw)
        {
            // chartUpdate replots a filled table for _ItemMeasureSelected, choosing the same
            // series as SamplesTableAddData does for each data type and sampling mode.
            if (infoListViewMeasurement.getMeasDataType(_ItemMeasureSelected) != DataType.SPECTRUM)
            {
                if (infoListViewMeasurement.getMeasSamplingMode(_ItemMeasureSelected) == SamplingMode.SPATIAL)
                {
                    // Bars are numbered from 1, as in SamplesTableAddData, so both paths give the
                    // same x positions.
                    int x = 1;
                    string fieldName;
                    foreach (DataRow dr in dataToDraw.Rows)
                    {
                        if (infoListViewMeasurement.isPeakValuePrincipalValue(_ItemMeasureSelected))
                        {
                            fieldName = "t_p";
                        }
                        else
                        {
                            fieldName = "t";
                        }
                        GuiUtils.chartAddPointInSerie(chart1, fieldName, x, (double)dr[fieldName]);
                        // The bar colour index is x − 1, which matches id_num in
                        // SamplesTableAddData, so a replot gives the same colours.
                        GuiUtils.chartSetColorPoint(chart1, fieldName, x - 1, ColorTranslator.FromHtml(Smp2Specs.SpatialChartColumnsColors[(x - 1) % (Smp2Specs.SpatialChartColumnsColors.Count - 1)]));
                        x++;
                    }
                    // After the loop x is the row count plus one; e.g. 10 rows draw the average
                    // line from 0 to 11 and set the axis maximum to 11, as in the incremental
                    // path.
                    GuiUtils.chartAddPointInSerie(chart1, "t_avg", 0, ((infoListViewMeasurement)_ItemMeasureSelected.Tag).lastAvg);
                    GuiUtils.chartAddPointInSerie(chart1, "t_avg", x, ((infoListViewMeasurement)_ItemMeasureSelected.Tag).lastAvg);
                    chart1.ChartAreas[0].AxisX.Maximum = x;
                }
                else
                {
                    DateTime init;
                    double logInterval = 0; // log interval in seconds
                    // The start time is parsed from the list view's date_time cell text with the
                    // current culture, and row k is plotted at that time plus k log intervals.
                    init = DateTime.Parse(_ItemMeasureSelected.SubItems[listViewMeasurement.Columns.IndexOfKey("date_time")].Text);
                    logInterval = infoListViewMeasurement.getMeasLogInterval(_ItemMeasureSelected);
                    int count = 0;
                    foreach (DataRow row in dataToDraw.Rows)
                    {
                        DateTime date = init.AddSeconds(logInterval * count++);
                        // A table with a t_avg column is drawn as t and t_avg; any other table is
                        // drawn as t_p and t.
                        if (row.Table.Columns.Contains("t_avg"))
                        {
                            GuiUtils.chartAddPointInSerie(chart1, "t", date, (double)row["t"]);
                            GuiUtils.chartAddPointInSerie(chart1, "t_avg", date, (double)row["t_avg"]);
                        }
                        else
                        {
                            GuiUtils.chartAddPointInSerie(chart1, "t_p", date, (double)row["t_p"]);
                            GuiUtils.chartAddPointInSerie(chart1, "t", date, (double)row["t"]);
                        }
                    }
                }
            }
            else
            {
                //---------Spectrum---------- 
                if (double.IsNaN((double)dataToDraw.Rows[0]["x"]))
                {
                    // A NaN x in the first row, written by SamplesTableAddData for single-channel
                    // spectra, hides the axis selector and the x, y and z series; the table must
                    // hold at least one row for this Rows[0] read.
                    checkedListBoxFFTAxes.Visible = false;
                    GuiUtils.hideSerie(chart1, "x");
                    GuiUtils.hideSerie(chart1, "y");
                    GuiUtils.hideSerie(chart1, "z");
                }
                else
                {
                    checkedListBoxFFTAxes.Visible = true;
                    // For three-axis spectra the axis checkboxes are restored from the saved
                    // settings before the points are added.
                    chartUpdateAxesChoice();
                }
                foreach (DataRow row in dataToDraw.Rows)
                {
                    GuiUtils.chartAddPointInSerie(chart1, "FFT", (double)row["f"], (double)row["FFT"]);
                    if (!double.IsNaN((double)row["x"]))
                    {
                        GuiUtils.chartAddPointInSerie(chart1, "x", (double)row["f"], (double)row["x"]);
                        GuiUtils.chartAddPointInSerie(chart1, "y", (double)row["f"], (double)row["y"]);
                        GuiUtils.chartAddPointInSerie(chart1, "z", (double)row["f"], (double)row["z"]);
                    }
                }
            }
            // The Y scale is updated after every replot, whatever the data type.
            chartUpdateAxisYScale();
        }

        private void chartUpdateAxesChoice()
        {
            // The list items are, in order, total, X, Y and Z, each checked from its saved
            // setting.
            checkedListBoxFFTAxes.SetItemChecked(0, SMP2_reader.Properties.Settings.Default.FFTChartTotal);
            checkedListBoxFFTAxes.SetItemChecked(1, SMP2_reader.Properties.Settings.Default.FFTChartX);
            checkedListBoxFFTAxes.SetItemChecked(2, SMP2_reader.Properties.Settings.Default.FFTChartY);
            checkedListBoxFFTAxes.SetItemChecked(3, SMP2_reader.Properties.Settings.Default.FFTChartZ);
            // The total item is selected only when the total series is enabled in the settings.
            checkedListBoxFFTAxes.SetSelected(0, SMP2_reader.Properties.Settings.Default.FFTChartTotal);
            // .NET raises SelectedIndexChanged on every SetSelected, Mono only on a change: the
            // new series take the checked choice either way.
            checkedListBoxFFTAxes_SelectedIndexChanged(checkedListBoxFFTAxes, EventArgs.Empty);
        }
        private void FillSampleHeaderSafe()
        {
            // GUI_FillSampleHeader is not called directly; it is passed with this form to
            // GuiUtils.CallMethodThatUpdatesControlUI.
            GuiUtils.CallMethodThatUpdatesControlUI(this, new Action(GUI_FillSampleHeader));
        }
    }
}
