/*
 * Receives live-mode replies from the instrument and shows them on the Live tab. A reply is tried
 * first as a sample, then as an FFT, then as an error. FFT replies are checked for duplicates and
 * gaps by comparing system ticks with the last kept reply. Sample data becomes RMS and peak field
 * values, shown as total and per-axis labels and on a time chart. FFT data feeds a shared
 * SpectrumAverager, the spectrogram and optional limit lines. Most drawing depends on
 * _answerLastStatus, the last probe status, and is skipped while that is null.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Text;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using SpreadsheetLight;
using Firmware;
using Smp;
using Physics;
using Smp2Commands;
using Utils;
using SplashScreen;
using ProbeSpecs;
using GuiControls;
using PhysicsControls;

using GeoLoc;

namespace SMP2_reader
{
    // Live Mode is disconnected from the Main Window and Action System
    public partial class Smp2Reader : System.Windows.Forms.Form
    {
        /// <summary>
        /// Decides whether an FFT reply differs from the last kept one; new replies replace
        /// _last_fft_data, duplicates leave it unchanged.
        /// </summary>
        private bool ReplyFftGetIsNewData(ReplyFftGet reply_fft)
        {
            bool is_new_data = false;

            // The first reply of a session is always new.
            if (_last_fft_data == null)
            {
                is_new_data = true;
            }
            else if (reply_fft.sys_tick > 0)
            {
                // With a valid tick, the tick alone decides; a reply carrying the same tick as the
                // last one counts as a duplicate.
                is_new_data = reply_fft.sys_tick != _last_fft_data.sys_tick;
            }
            else
            {
                // Without a tick, the reply is compared with != against the stored reply instead.
                is_new_data = reply_fft != _last_fft_data;
            }

            if (!is_new_data)
            {
                DebugUtils.Trace("Live - Got duplicated FFT data");
            }
            else
            {
                // A gap of 1000 ticks or more counts as a lost FFT. For example, last tick 2000
                // and new tick 3000 is counted, while new tick 2500 is not.
                if ((_last_fft_data != null) && (reply_fft.sys_tick - _last_fft_data.sys_tick >= 1000))
                {
                    _lost_fft_count++;
                    DebugUtils.Trace(string.Format("Live - Lost FFT (timestamp period = {0}, expected 500ms). This is the #{1} since session started.",
                        reply_fft.sys_tick - _last_fft_data.sys_tick, _lost_fft_count));
                }
                _last_fft_data = reply_fft;
            }

            return is_new_data;
        }

        private bool Live_ProcessNewCmdProbeFftGet(DeviceOperationEventArgs event_args)
        {
            bool processed = false;

            if (DeviceOperationEventArgs.IsEmptyOrNull(event_args))
            {
                DebugUtils.Trace("ERROR - NULL or empty answer in Live_ProcessNewCmdProbeFftGet"); ;
            }
            else
            {
                ReplyFftGet fft_data;
                // Returns true for any reply that parses as ReplyFftGet, duplicates included, so
                // the dispatcher does not go on to treat it as an error.
                if (event_args.answer.GetTypedResult<ReplyFftGet>(out fft_data))
                {
                    if (ReplyFftGetIsNewData(fft_data))
                    {
                        GuiUtils.CallMethodThatUpdatesControlUI<ReplyFftGet>(this.tabPageLive, this.GUI_UpdateTabLive, fft_data);
                    }
                    processed = true;
                }
            }

            return processed;
        }

        private bool Live_ProcessNewErrorReply(DeviceOperationEventArgs event_args)
        {
            bool processed = false;

            if (DeviceOperationEventArgs.IsEmptyOrNull(event_args))
            {
                DebugUtils.Trace("ERROR - NULL or empty answer in Live_ProcessNewErrorReply"); ;
            }
            else
            {
                ReplyError answer_err;
                if (event_args.answer.GetTypedResult<ReplyError>(out answer_err))
                {
                    DebugUtils.Trace(string.Format("ERROR answer (code {0}) in op_getSampleComplete: \"{1}\"",
                        answer_err.error_code, answer_err.error_message));

                    // Error codes "59" and "28" make the reader send a Clear key to the
                    // instrument. Every other error blanks the live field labels instead.
                    if (answer_err.error_code == "59" || answer_err.error_code == "28")
                    {
                        _smp.keyboard.SendKey(Keyboard.Key.Clear, null);
                    }
                    else
                    {
                        GuiUtils.CallMethodThatUpdatesControlUI(this.groupBoxLiveFieldValues, this.GUI_LiveFieldClear);
                    }
                    processed = true;
                }
            }

            return processed;
        }

        private void op_LiveViewGetSampleComplete(object sender, DeviceOperationEventArgs event_args)
        {
            if (DeviceOperationEventArgs.IsEmptyOrNull(event_args))
            {
                DebugUtils.Trace("ERROR - NULL or empty answer in op_LiveViewGetSampleComplete");
                return;
            }

            // Short-circuit evaluation sets the order: the FFT parser runs only if the sample
            // parser declined, and the error handler only if both declined.
            if (!(Live_ProcessNewCmdProbeSampleGet(event_args) || Live_ProcessNewCmdProbeFftGet(event_args)))
            {
                Live_ProcessNewErrorReply(event_args);
            }
        }

        private void GUI_LiveFieldClear()
        {
            // "-.--" marks each value as unavailable, and the peak or RMS extra field is hidden as
            // well.
            this.labelLiveField.Text = "-.--";
            this.labelLiveX.Text = "-.--";
            this.labelLiveY.Text = "-.--";
            this.labelLiveZ.Text = "-.--";
            this.labelAdicionalText.Visible = false;
            this.labelLiveAdicionalValue.Visible = false;
        }

        /// <summary>
        /// Draws one live reading: the chart matching the data type, the over-range flag, the units
        /// and field-type titles, GPS, and the total and per-axis labels.
        /// </summary>
        private void GUI_UpdateTabLive(Physics.FieldValue rms, Physics.FieldValue peak, float cursor_hz, bool overrange_detected, GpsData gps_data, Spectrum spectrum = null)
        {
            // Without a probe status, neither the data type nor the filtering is known, so nothing
            // is drawn.
            if (_answerLastStatus == null)
            {
                return;
            }

            if (_answerLastStatus.data_type == Probes.DataType.FFT)
            {
                GUI_TabLive_UpdateChartWithDataInFreqDomain(spectrum, cursor_hz);
            }
            else
            {
                GUI_TabLive_UpdateChartWithDataInTimeDomain(rms, peak);
            }

            this.labelLiveOverRange.Visible = overrange_detected;
            // These three calls all write the group box title in turn: the field type first, then
            // the frequency cursor for selective data, and the Peak case below last.
            GUI_TabLive_SetUnitsLabel();
            GUI_TabLive_SetFieldType();
            GUI_TabLive_UpdateChartCursor(cursor_hz);

            if (gps_data != null)
            {
                GUI_TabLive_UpdateGpsInfo(gps_data);
            }

            float t_value, x_value, y_value, z_value;
            string adicional_field_text = string.Empty;
            string adicional_field_value = string.Empty;

            // The relevant detector depends on probe type, data type, filtering, limit and whether
            // the probe can change field mode. It decides which detector fills the main labels and
            // which one goes in the extra field.
            Physics.EmData.DetectorType relevant_data_set = RfSafety.GetRelevantDataSet(_smp.probe.definition.p_type,
                _answerLastStatus.data_type, _answerLastStatus.filtering, _answerLastStatus.probe_limit, _smp.probe.definition.features.HasFeature(ProbeFeatures.Features.field_mode_change_support)==Utils.DataUtils.TriStateBool.True ? true : false);

            // Firmware older than FEATURE_PEAK_PER_AXES has no per-axis peak, so RMS is shown
            // instead.
            if (relevant_data_set == EmData.DetectorType.Peak && _smp.system.fw_version < Smp2Specs.FEATURE_PEAK_PER_AXES)
            {
                // We must calculate peak from sum of axes
                relevant_data_set = EmData.DetectorType.Rms;
            }

            switch (relevant_data_set)
            {
                case EmData.DetectorType.Rms:
                case EmData.DetectorType.MaximumFastRms:
                    t_value = (float)rms.total;
                    x_value = (float)rms.x;
                    y_value = (float)rms.y;
                    z_value = (float)rms.z;
                    adicional_field_text = Properties.Resources.Peak_colon;
                    adicional_field_value = FieldUnits.convertFieldFromDefaultUnit((float)peak.total, _unitsDisplayedOnSMP).ToString();
                    break;
                case EmData.DetectorType.Peak:
                    t_value = (float)peak.total;
                    x_value = (float)peak.x;
                    y_value = (float)peak.y;
                    z_value = (float)peak.z;
                    adicional_field_text = Properties.Resources.RMS_colon;
                    adicional_field_value = FieldUnits.convertFieldFromDefaultUnit((float)rms.total, _unitsDisplayedOnSMP).ToString();
                    groupBoxLiveFieldValues.Text = Properties.Resources.Field_Peak;
                    break;
                default:
                    // Detectors other than RMS, maximum fast RMS and peak get -1 in every label,
                    // and the extra field stays empty.
                    t_value = x_value = y_value = z_value = -1;
                    break;
            }
            GUI_TabLive_SetFieldValues(t_value, x_value, y_value, z_value);

            // The extra value is hidden for old firmware, for selective data, or when the probe
            // has neither a peak nor a maximum fast RMS feature.
            bool hideAdicionalField = (_smp.system.fw_version < Smp2Specs.FEATURE_PEAK_PER_AXES ||
                                       _answerLastStatus.data_type == Probes.DataType.Selective ||
                                       (!ProbeFeatures.hasFeaturePeak(_smp.probe.definition.p_type,
                                         ProbeNumbering.Id.UNKNOWN, ProbeNumbering.Id.UNKNOWN) &&
                                        !ProbeFeatures.hasFeatureMaxFastRMS(_smp.probe.definition.p_type,
                                         _smp.probe.definition.p_version.value, ProbeNumbering.Id.UNKNOWN)));
            labelLiveAdicionalValue.Visible = !hideAdicionalField;
            // The plain extra caption and labelMAxFastRMS are never visible at once; the maximum
            // fast RMS caption replaces the resource text.
            labelAdicionalText.Visible = !hideAdicionalField && relevant_data_set != EmData.DetectorType.MaximumFastRms;
            labelMAxFastRMS.Visible = !hideAdicionalField && relevant_data_set == EmData.DetectorType.MaximumFastRms;
            if (!hideAdicionalField)
            {
                labelAdicionalText.Text = adicional_field_text;
                labelLiveAdicionalValue.Text = adicional_field_value;
            }
        }

        /// <summary>
        /// Turns a sample reply into RMS and peak field values, tagged with the reply's unit and
        /// the current filtering, and passes them to the full overload. It does nothing if the
        /// status or the reply is null.
        /// </summary>
        private void GUI_UpdateTabLive(IReplySampleData answer)
        {
            if ((_answerLastStatus != null) && (answer != null))
            {
                Physics.FieldValue rms = Physics.FieldValue.NewSample(
                    (double)(answer.rms_total),
                    (double)(answer.rms_x),
                    (double)(answer.rms_y),
                    (double)(answer.rms_z),
                    answer.unit,
                    Physics.EmData.DetectorType.Rms,
                    _answerLastStatus.filtering);

                Physics.FieldValue peak = Physics.FieldValue.NewSample(
                    (double)(answer.peak_total),
                    (double)(answer.peak_x),
                    (double)(answer.peak_y),
                    (double)(answer.peak_z),
                    answer.unit,
                    Physics.EmData.DetectorType.Peak,
                    _answerLastStatus.filtering);

                GUI_UpdateTabLive(rms, peak, answer.f_cursor_hz, answer.probe_overrange,
                    answer.has_gps_info ? answer.gps_data : null, answer.spectrum);
            }
        }

        private void GUI_TabLive_SetFieldValues(float t, float x, float y, float z)
        {
            // Values arrive in the default unit and are converted to the unit the instrument
            // displays; the -1 placeholders are converted too.
            labelLiveField.Text = Physics.FieldUnits.convertFieldFromDefaultUnit(t, _unitsDisplayedOnSMP).ToString();
            labelLiveX.Text = Physics.FieldUnits.convertFieldFromDefaultUnit(x, _unitsDisplayedOnSMP).ToString();
            labelLiveY.Text = Physics.FieldUnits.convertFieldFromDefaultUnit(y, _unitsDisplayedOnSMP).ToString();
            labelLiveZ.Text = Physics.FieldUnits.convertFieldFromDefaultUnit(z, _unitsDisplayedOnSMP).ToString();
        }

        /// <summary>
        /// Builds the field-type title from the t resource plus " DC" or " AC/DC". " AC" is added
        /// only for other filtering when the probe serial contains "WP15".
        /// </summary>
        private void GUI_TabLive_SetFieldType()
        {
            StringBuilder sb = new StringBuilder(Properties.Resources.t);
            if (_answerLastStatus != null)
            {
                if (_answerLastStatus.filtering == Physics.EmData.Filtering.DC)
                {
                    sb.Append(" DC");
                }
                else if (_answerLastStatus.filtering == Physics.EmData.Filtering.AcDc)
                {
                    sb.Append(" AC/DC");
                }
                else
                {
                    if (_answerLastStatus.probe_serial.Contains("WP15"))
                    {
                        sb.Append(" AC");
                    }
                }
            }
            groupBoxLiveFieldValues.Text = sb.ToString();
        }

        private void GUI_TabLive_UpdateChartCursor(float f_cursor)
        {
            // The value -1 means no cursor, and the title only changes for selective data.
            if ((_answerLastStatus != null) &&
                (f_cursor != -1) && (_answerLastStatus.data_type == Probes.DataType.Selective))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(Properties.Resources.Field);
                sb.Append(" @ ");
                sb.Append(string.Format(new FrequencyFormatProvider(), "{0:f}", f_cursor));
                groupBoxLiveFieldValues.Text = sb.ToString();
            }
        }

        private void GUI_TabLive_UpdateGpsInfo(GpsData gps_data)
        {
            // An empty GpsData blanks the three boxes; the map is left untouched.
            if (gps_data == null)
            {
                textBoxLiveLat.Text = string.Empty;
                textBoxLiveLong.Text = string.Empty;
                textBoxLiveH.Text = string.Empty;
            }
            else
            {
                double height;
                if (_heightInFeet)
                {
                    // The height is shown in feet or metres, per the user setting, with two
                    // decimals.
                    height = HeightInFeetFromMeter(gps_data.height_m);
                }
                else
                {
                    height = gps_data.height_m;
                }

                textBoxLiveLat.Text = gps_data.latitude.ToString(Coordinate.StringFormat.DD_dddddd_degrees);
                textBoxLiveLong.Text = gps_data.longitude.ToString(Coordinate.StringFormat.DD_dddddd_degrees);
                textBoxLiveH.Text = height.ToString("0.00");

                // The codeLocation page script receives longitude, latitude, zoom and the
                // auto-centre flag in this order. It is skipped while the browser is disposed or
                // has no page loaded.
                object[] parms = new object[] { gps_data.longitude.DD_dddddd_degrees, gps_data.latitude.DD_dddddd_degrees,
                    Properties.Settings.Default.googleMapsZoom, checkBoxLiveAutoCenterMap.Checked };
                if ((!webBrowserLive.IsDisposed) && (webBrowserLive.Document != null))
                    webBrowserLive.Document.InvokeScript("codeLocation", parms);
            }
        }

        private void GUI_TabLive_SetUnitsLabel()
        {
            string units = Physics.FieldUnits.GetUnitString(_unitsDisplayedOnSMP);

            if (_answerLastStatus != null)
            {
                // A calculated limit with a non-negative working frequency extends the units, for
                // example to "unit @ lowest" or "unit @" followed by the formatted frequency.
                if (_answerLastStatus.limit_is_calculated && (_answerLastStatus.working_freq_hz >= 0))
                {
                    StringBuilder sb = new StringBuilder().Append(units).Append(" @ ");
                    if (_answerLastStatus.calc_limit_use_lowest_point)
                    {
                        sb.Append(Properties.Resources.lowest);
                    }
                    else
                    {
                        sb.Append(string.Format(new FrequencyFormatProvider(), "{0:f}", _answerLastStatus.working_freq_hz));
                    }
                    units = sb.ToString();
                }
                labelLiveUnits.Text = units;
                // The label is moved to keep its right edge on the group box's right edge as its
                // width changes. It is left unchanged while there is no status.
                labelLiveUnits.Location = new Point(
                    groupBoxLiveFieldValues.Size.Width - labelLiveUnits.Size.Width, labelLiveUnits.Location.Y
                    );
            }
        }

        private void GUI_TabLive_UpdateChartWithDataInTimeDomain(Physics.FieldValue rms, Physics.FieldValue peak)
        {
            Boolean TriAxial = false;//forced to false because WP15 and WP30 are enumerated with the same type
            double y_value = 0;


            if (_answerLastStatus == null)
            {
                DebugUtils.Trace("ERROR - answerLastStatus was null when trying to update Live chart.");
                return;
            }

            // Selective data uses the frequency-style time chart, and all other time-domain data
            // the plain temporal chart.
            if (_answerLastStatus.data_type == Probes.DataType.Selective)
            {
                GUI_chartLiveTemporalInit_Freq();
            }
            else
            {
                GUI_chartLivelInit_Temporal();
            }

            GuiUtils.CallMethodThatUpdatesControlUI(chartLive, GUI_chartLiveConfigureReferenceLines);

            // The probe type here is derived from the status serial, not from _smp.probe as in
            // GUI_UpdateTabLive. Only the total of the relevant detector is plotted.
            if (Physics.EmData.DetectorType.Peak == ProbeSpecs.RfSafety.GetRelevantDataSet(ProbeSpecs.Probes.getTypeFromSerial(_answerLastStatus.probe_serial),
                                                         _answerLastStatus.data_type, _answerLastStatus.filtering, _answerLastStatus.probe_limit, TriAxial))
            {
                y_value = peak.total;
            }
            else
            {
                y_value = rms.total;
            }
            // Each reading adds one point at the current wall-clock time to the first series, in
            // display units.
            chartLive.Series[0].Points.AddXY(DateTime.Now, FieldUnits.convertFieldFromDefaultUnit(y_value, _unitsDisplayedOnSMP));

            //Check if the number of points making the scatter line grows too much.
            GUI_LimitChartNumPoints(chartLive);
        }

        /// <summary>
        /// Drops the oldest points from each series until it holds at most
        /// MAX_POINTS_IN_LIVE_CHART. For example, a series two points over the limit loses its
        /// first two points.
        /// </summary>
        private void GUI_LimitChartNumPoints(Chart chart)
        {
            bool chart_points_removed = false;
            // Clear the saved number of points from the chart, this prevents an out of memory exception.
            foreach (Series series in chart.Series)
            {
                while (series.Points.Count > MAX_POINTS_IN_LIVE_CHART)
                {
                    series.Points.RemoveAt(0);
                    chart_points_removed = true;
                }
            }
            // Force the updated scale of the chart.
            if (chart_points_removed)
            {
                // The axis auto-scaling is reset only when points were actually removed.
                chart.ResetAutoValues();
            }
        }

        private void GUI_TabLive_UpdateChartWithDataInFreqDomain(Spectrum new_spectrum, float f_cursor_hz)
        {
            Dictionary<double, double> freq_values;

            // Only a valid spectrum that yields frequency/value pairs is drawn; anything else
            // leaves the chart as it was.
            if ((new_spectrum != null) && new_spectrum.is_valid &&
                new_spectrum.GetFreqValuePairs(out freq_values))
            {
                if (_spectrum_averager == null)
                {
                    // The averager is created on the first spectrum and shared with the viewer
                    // control. Its depth is avg_interval_sec times 2, one spectrum every 500 ms;
                    // for example, 6 s gives 12 spectra.
                    _spectrum_averager = new SpectrumAverager((uint)(_answerLastStatus.avg_interval_sec*2));
                    spectrumAveragerViewerControl_Live.SetAverager(_spectrum_averager);
                }
                else if (!_spectrum_averager.DataIsCompatible(new_spectrum))
                {
                    // A spectrum that is incompatible with the stored ones empties the averager
                    // before it is added.
                    _spectrum_averager.Clear();
                }
                _spectrum_averager.SetAvgCount((uint) (_answerLastStatus.avg_interval_sec * 2));
                _spectrum_averager.SetPeriodBetweenFftMs(500);
                spectrumAveragerViewerControl_Live.SetDisplayUnit(_answerLastStatus.display_units);
                if (_answerLastStatus.FFTavg == ProbeSpecs.WP10_common.FFTAvg.Max)
                {
                    // In Max FFT averaging, the averager is cleared on every spectrum, so it holds
                    // only the newest one, and the statistics switch is turned off and locked.
                    _spectrum_averager.Clear();
                    toggleSwitchFFTStats.Checked = false;
                    toggleSwitchFFTStats.Enabled=false;
                }
                else
                {
                    toggleSwitchFFTStats.Enabled = true;
                }
                _spectrum_averager.AddSpectrum(new_spectrum);

                GUI_chartLiveInit_FFT(new_spectrum.axis);

                if (freq_values.Count > 0)
                {
                    // The chart is filled only when the first value is non-zero; otherwise only
                    // the averager and the chart setup are updated.
                    if (freq_values.ElementAt(0).Value != 0)
                    {
                        foreach(KeyValuePair<double, double> kv in freq_values)
                        {
                            double value = FieldUnits.convertFieldFromDefaultUnit(kv.Value, _unitsDisplayedOnSMP);
                            // Non-positive values are raised to 0.000001, and zero or negative
                            // frequencies are skipped on a logarithmic X axis, because a log scale
                            // cannot show them.
                            if (value <= 0) value = 0.000001;

                            if ((!chartLive.ChartAreas[0].AxisX.IsLogarithmic)||(kv.Key > 0))
                                chartLive.Series["FFT"].Points.AddXY(kv.Key, value);
                        }
                        
                        try
                        {
                            // A scaling exception is swallowed, and pending messages are processed
                            // instead.
                            this.chartLive.ChartAreas[0].RecalculateAxesScale();
                        }
                        catch
                        {
                            Application.DoEvents();
                        }

                        // The spectrogram and its legend and level labels are updated only on
                        // firmware that supports them.
                        if (_smp.system.fw_version >= Smp2Specs.MIN_FW_VERSION_FOR_SPECTROGRAM)
                        {
							_spectrogram.Process(freq_values);
                            _spectrogram.RenderSpectrogram(ref pictureBoxSpectrogram);
                            _spectrogram.RenderSpectrogramLegend(ref pictureBoxSpectrogramLegend);

                            labelSpectrogramMaxLevel.Text = _spectrogram._max.ToString();
                            labelSpectrogramMinLevel.Text = _spectrogram._min.ToString();

                            GuiUtils.CallMethodThatUpdatesControlUI(pictureBoxSpectrogram, GUI_ResizeSpectromgram);
                         }

                        //If a FFT is received while the cursor is being moved by the user, the cursor on the graph will flicker. f_cursor will be received from the
                        //probe, but this FFT was measured before the cursor was moved. Then, the FFT will move the cursor to its old position, just to have it
                        // in the correct position a few miliseconds after when the next FFT comes. To prevent this problem, the first FFT received after the cursor
                        //has been moved is discarded.
                        if (f_cursor_hz != -1 && _answerLastStatus != null)
                        {
                            if (_fft_cursor_just_moved)
                            {
                                _fft_cursor_just_moved = false;
                            }
                            else
                            {
                                double value;
                                // The cursor moves only when its frequency exactly matches a key
                                // of the spectrum, since the dictionary lookup is on double keys.
                                if (freq_values.TryGetValue(f_cursor_hz, out value))
                                {
                                    chartLiveFFTUpdateCursor(f_cursor_hz, FieldUnits.RoundDecimalsGivenValue(value), _unitsDisplayedOnSMP);
                                }
                            }
                        }

                        GuiUtils.CallMethodThatUpdatesControlUI(chartLive, GUI_chartLiveConfigureReferenceLines);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps series 0 and rebuilds the limit lines after it, but only for FFT data in an
        /// absolute unit with lines enabled in the settings.
        /// </summary>
        private void GUI_chartLiveConfigureReferenceLines()
        {
            // Remove the reference lines in the chart if unit is not dBV or dBuV, or if it is disabled in Settings.
            if ((_answerLastStatus == null) || 
                (_answerLastStatus.data_type != Probes.DataType.FFT) ||
                (!FieldUnits.IsAbsoluteUnit(_unitsDisplayedOnSMP)) ||
                (!Properties.Settings.Default.FFT_limit_lines_enabled))
            {
                GuiUtils.HideControl(listViewLiveChartLimitLines);
                GuiUtils.HideControl(buttonLiveLimitLines);

                // Every series after the first is a limit line, so removing them all leaves only
                // the measured data.
                while (chartLive.Series.Count > 1)
                {
                    chartLive.Series.RemoveAt(1);
                }
                return;
            }

            GuiUtils.ShowControl(buttonLiveLimitLines);

            // PSA
            SetLimitLineInLiveFFT(Limit.Id.LorvolinPsa, "PSA");

            // PSA Keyless entry
            SetLimitLineInLiveFFT(Limit.Id.LorvolinPsaKeyless, "PSA Keyless entry");

            // GB 8702
            SetLimitLineInLiveFFT(Limit.Id.GuideLines_gb8702, "GB 8702");
            SetLimitLineInLiveFFT(Limit.Id.GuideLines_gb8702, "GB/T 37130");
        }

        /// <summary>
        /// Adds, refreshes or removes one named limit line. The line name keys both the list-view
        /// item and the chart series.
        /// </summary>
        private void SetLimitLineInLiveFFT(Limit.Id limit, string line_name)
        {
            Dictionary<double, double> fft_values;
            
            bool remove_from_chart = true;
            bool remove_from_listview = false;

            ListViewItem item = listViewLiveChartLimitLines.FindItemWithText(line_name);
            Series chart_line = chartLive.Series.FindByName(line_name);

            if (FieldUnits.IsAbsoluteUnit(_unitsDisplayedOnSMP))
            {
                // Limit values are sampled over the visible X range in 1000 steps; for example, an
                // axis from 0 to 1000 Hz gives a 1 Hz step.
                if (!LimitDefinition.GetValues(limit, _unitsDisplayedOnSMP,
                        chartLive.ChartAreas[0].AxisX.Minimum, chartLive.ChartAreas[0].AxisX.Maximum,
                        (chartLive.ChartAreas[0].AxisX.Maximum - chartLive.ChartAreas[0].AxisX.Minimum) / 1000, out fft_values))
                {
                    // A limit with no values for this unit or range loses its list row as well as
                    // its chart line.
                    remove_from_listview = true;
                }
                else
                {
                    if (item == null)
                    {
                        item = new ListViewItem();
                        item.Text = line_name;
                        // The limit id is stored in Tag for later use; a new item is added
                        // unchecked, so its line is drawn only after the user checks it.
                        item.Tag = limit;
                        listViewLiveChartLimitLines.Items.Add(item);
                    }
                    if (item.Checked)
                    {
                        spectrumAveragerViewerControl_Live.SeriesByNameAdd(line_name, fft_values);
                        // Chart handling
                        if (chart_line == null)
                        {
                            chartLive.Series.Add(line_name);
                            chart_line = chartLive.Series.FindByName(line_name);
                            chart_line.ChartType = SeriesChartType.Line;
                        }
                        chart_line.Points.Clear();
                        foreach (KeyValuePair<double, double> kv in fft_values)
                        {
                            // Only positive limit values are plotted, and a line left with no
                            // points is removed below.
                            if (kv.Value > 0) chart_line.Points.AddXY(kv.Key, kv.Value);
                        }
                        remove_from_chart = chart_line.Points.Count <= 0;
                    }
                }
            }

            // Cleanup
            if (remove_from_chart)
            {
                if (chart_line != null) chartLive.Series.Remove(chart_line);
                spectrumAveragerViewerControl_Live.SeriesByNameRemove(line_name);
            }
            if (remove_from_listview && (item != null))
            {
                listViewLiveChartLimitLines.Items.Remove(item);
            }
        }
        
        private void op_GetVoltageComplete(object sender, DeviceOperationEventArgs event_args)
        {
            // The voltage reply is forwarded with the Live tab as the target control.
            GuiUtils.CallMethodThatUpdatesControlUI<DeviceOperationEventArgs>(this.tabPageLive, this.GUI_SetVoltageLabels, event_args);
        }

        private void GUI_SetVoltageLabels(DeviceOperationEventArgs event_args)
        {
            ReplyProbeSampleCalibGet typed_answer;
            if(event_args.answer.GetTypedResult<ReplyProbeSampleCalibGet>(out typed_answer))
            {
                // Both the signal and the noise voltages are converted to millivolts before their
                // x, y and z components are shown.
                typed_answer.voltage.ConvertToUnit(Voltage.Unit.mV);
                this.labelLiveXmV.Text = typed_answer.voltage.x.ToString();
                this.labelLiveYmV.Text = typed_answer.voltage.y.ToString();
                this.labelLiveZmV.Text = typed_answer.voltage.z.ToString();

                typed_answer.noise.ConvertToUnit(Voltage.Unit.mV);
                labelLiveXmVNoise.Text = typed_answer.noise.x.ToString();
                labelLiveYmVNoise.Text = typed_answer.noise.y.ToString();
                labelLiveZmVNoise.Text = typed_answer.noise.z.ToString();
            }
        }
    }
}
