/*
 * Downloads measurement samples from the device one page at a time and runs the live-view polling
 * loop. Each samples callback takes the first column of the page's last row as the offset for the
 * next GetSamples request. It appends the page to that measurement's table in _SamplesTable and
 * updates the progress bar, and an empty page ends the chain. Each live timer tick starts a worker
 * thread that, under a lock, requests a sample (time domain or FFT), voltages and measurement
 * status. The completion handlers marshal back to the UI thread to refresh the live tab, and tab
 * changes are refused while the progress bar is below 100.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using BatteryIndicator;

using Network;

using Physics;
using static Physics.Geometry;

using ProbeSpecs;

using Smp;
using Utils;

using Smp2Commands;

namespace SMP2_reader {


	public partial class Smp2Reader {

		/// <summary>
		/// Background download callback for the head of _measurementToDownload. It passes itself as
		/// the callback of the next GetSamples, so one request is in flight at a time until this
		/// measurement runs out of pages.
		/// </summary>
		private void OnQuerySamplesCompleteNoGui(object sender, DataGotEventArgs event_args) {
			int meas_id = infoListViewMeasurement.getMeasId(_measurementToDownload[0]);
			var data_table = event_args.result_DataTable;

			// A null or empty page gets one retry from the same offset, with the extra arguments
			// 2000 and 5. A second empty page in a row finishes this measurement: progress goes to
			// 100, the head is removed from the queue, and downloadMeasurementPending is invoked
			// to go on with the rest.
			if (data_table == null || data_table.Rows.Count == 0) {
				if (_emptySamplesPageRetried == false) {
					_emptySamplesPageRetried = true;
					_smp.user_data.GetSamples(meas_id, _offset_last_samples_result, this.OnQuerySamplesCompleteNoGui, 2000, 5);
				} else {
					GuiUtils.SetProgressBarValue(toolStripProgressBarDownload, 100);
					_measurementToDownload.Remove(_measurementToDownload[0]);
					GuiUtils.CallMethodThatUpdatesControlUI(this.listViewMeasurement, downloadMeasurementPending);
					_MeasurementDownloadInProgress = false;
				}
				return;
			}
			// Reset so that every later empty page again earns exactly one retry.
			_emptySamplesPageRetried = false;
			if (listViewMeasurement.InvokeRequired) {
				// When the callback arrives off the UI thread, the offset, the next request and
				// the append all run inside Invoke, because the list view item and the sample
				// tables are read there.
				listViewMeasurement.Invoke(new MethodInvoker(() => {

					// The next page starts at the first column of this page's last row. For
					// example, a page whose last row begins with "1200" makes the next request
					// continue from "1200".
					_offset_last_samples_result = (string)data_table.Rows[data_table.Rows.Count - 1][0];
					// The next page is requested before this one is appended, so the device works
					// while the table fills. This relies on _measurementToDownload[0] staying the
					// same item until the empty page removes it.
					_smp.user_data.GetSamples(meas_id, _offset_last_samples_result, this.OnQuerySamplesCompleteNoGui);
					SamplesTableAddData(data_table, _measurementToDownload[0].Index, false);

				}));

			}
			else {
				_offset_last_samples_result = (string)data_table.Rows[data_table.Rows.Count - 1][0];
				_smp.user_data.GetSamples(meas_id, _offset_last_samples_result, this.OnQuerySamplesCompleteNoGui);
				SamplesTableAddData(data_table, _measurementToDownload[0].Index, false);

			}
			try {
				if (listViewMeasurement.InvokeRequired) {
					listViewMeasurement.Invoke(new MethodInvoker(() => {
						// Percent is 100 * rows downloaded / expected samples from the item's Tag,
						// using integer division. For example, 350 of 1000 rows shows 35.
						GuiUtils.SetProgressBarValue(toolStripProgressBarDownload, (100 * _SamplesTable[_measurementToDownload[0].Index].Rows.Count / ((infoListViewMeasurement)_measurementToDownload[0].Tag).samples));

					}));

				}
				else {

					GuiUtils.SetProgressBarValue(toolStripProgressBarDownload, (100 * _SamplesTable[_measurementToDownload[0].Index].Rows.Count / ((infoListViewMeasurement)_measurementToDownload[0].Tag).samples));
				}


			}
			catch {
				// Any failure while computing the percentage, such as an expected count of zero,
				// just shows a full bar.
				GuiUtils.SetProgressBarValue(toolStripProgressBarDownload, 100);
			}

			// Pumps pending window messages so the progress bar repaints between pages.
			Application.DoEvents();
		}

		/// <summary>
		/// Interactive download callback for the measurement selected in the list. Each page is
		/// appended and the grid and chart are refreshed. The next page is then requested with this
		/// same method as callback, unless the user cancelled.
		/// </summary>
		private void OnQuerySamplesComplete(object sender, DataGotEventArgs event_args) {
			int meas_id = infoListViewMeasurement.getMeasId(_ItemMeasureSelected);

			var data_table = event_args.result_DataTable;

			// A null or empty page ends the download. If nothing was ever stored for this
			// measurement, the user is told no data was found; otherwise the sample header is
			// filled from what was downloaded.
			if (data_table == null || data_table.Rows.Count == 0) {
				if (_SamplesTable[_ItemMeasureSelectedIndex] == null) {
					MessageBox.Show(new Form { TopMost = true }, Properties.Resources.No_data_was_found);
				}
				else {
					// With an empty list the method returns here, before the progress bar, cursor
					// and cancel button are reset below.
					if (listViewMeasurement.Items.Count == 0) {
						return;
					}
					String samples_text = _ItemMeasureSelected.SubItems[listViewMeasurement.Columns.IndexOfKey("samples")].Text;
					if ((samples_text == "FFT") || (samples_text == "") || ((_SamplesTable[_ItemMeasureSelectedIndex] != null) && (_SamplesTable[_ItemMeasureSelectedIndex].Rows.Count == ((infoListViewMeasurement)_ItemMeasureSelected.Tag).samples))) {
						FillSampleHeaderSafe();
					}
					else {
						FillSampleHeaderSafe();
					}
				}
				// Restores the UI after the last page: full progress, list enabled, wait cursor
				// off and cancel button hidden. The in-progress flag is cleared so another
				// download may start.
				GuiUtils.SetProgressBarValue(toolStripProgressBarDownload, 100);
				GuiUtils.EnableControl(listViewMeasurement);
				_MeasurementDownloadInProgress = false;

				this.useWaitCursor(false);
				GuiUtils.HideControl(this.buttonCancelDownload);
				return;
			}
			_emptySamplesPageRetried = false;

			// Same offset rule as the background download: the next page starts at the first
			// column of this page's last row.
			_offset_last_samples_result = (string)data_table.Rows[data_table.Rows.Count - 1][0];
			if (GridViewSamples.InvokeRequired) {
				GridViewSamples.Invoke(new System.Windows.Forms.MethodInvoker(() => {

					this.buttonCancelDownload.Visible = true;
					SamplesTableAddData(data_table, _ItemMeasureSelectedIndex, true);
					// The cancel flag is checked before chaining another request. Once it is set,
					// this page is still shown, but the chain stops here.
					if (_cancelGetSample == false)
						_smp.user_data.GetSamples(meas_id, _offset_last_samples_result, this.OnQuerySamplesComplete);
					dataGridSamplesFill(_SamplesTable[_ItemMeasureSelectedIndex]);
					chartUpdateAxisYScale();
				}));

			}
			else {
				this.buttonCancelDownload.Visible = true;
				SamplesTableAddData(data_table, _ItemMeasureSelectedIndex, true);
				if (_cancelGetSample == false)
					_smp.user_data.GetSamples(meas_id, _offset_last_samples_result, this.OnQuerySamplesComplete);
				dataGridSamplesFill(_SamplesTable[_ItemMeasureSelectedIndex]);
				chartUpdateAxisYScale();
			}
			try {
				// The expected count is parsed from the list view's "samples" column. Text such as
				// "FFT" or an empty cell makes Parse throw, and the catch then shows 0.
				GuiUtils.SetProgressBarValue(toolStripProgressBarDownload, (100 * _SamplesTable[_ItemMeasureSelectedIndex].Rows.Count / Int32.Parse(_ItemMeasureSelected.SubItems[listViewMeasurement.Columns.IndexOfKey("samples")].Text)));
			}
			catch {
				GuiUtils.SetProgressBarValue(toolStripProgressBarDownload, 0);
			}

			Application.DoEvents();

			// After a cancel no further callback arrives, so the UI is restored here instead of in
			// the empty-page branch.
			if (_cancelGetSample == true) {
				GuiUtils.SetProgressBarValue(toolStripProgressBarDownload, 100);
				this.useWaitCursor(false);
				GuiUtils.HideControl(this.buttonCancelDownload);
				GuiUtils.EnableControl(listViewMeasurement);
				_MeasurementDownloadInProgress = false;
			}
		}

		// Actualiza el eje Y del chart1, estableciendo su origen en cero o el valor mínimo según el tipo de datos.
		private void chartUpdateAxisYScale() {
			// For FFT data the scale is recalculated first and the zero-start flag is changed
			// afterwards. The other two branches set the flag before recalculating. Peaks mode is
			// the only case anchored at zero.
			if (((infoListViewMeasurement)_ItemMeasureSelected.Tag).data_type == ProbeSpecs.Probes.DataType.FFT) {
				this.chart1.ChartAreas[0].RecalculateAxesScale();
				this.chart1.ChartAreas[0].AxisY.IsStartedFromZero = false;
			}
			else if(infoListViewMeasurement.getMeasSamplingMode(_ItemMeasureSelected) == ProbeSpecs.Probes.SamplingMode.Peaks) {
				this.chart1.ChartAreas[0].AxisY.IsStartedFromZero = true;
				this.chart1.ChartAreas[0].RecalculateAxesScale();
			}
			else {
				this.chart1.ChartAreas[0].AxisY.IsStartedFromZero = false;
				this.chart1.ChartAreas[0].RecalculateAxesScale();
			}
		}

		/// <summary>
		/// This and OnProgressGetMeasure both forward a percentage to the same progress bar that
		/// the sample downloads use.
		/// </summary>
		private void file_transfer_progress(object sender, ProgressChangedEventArgs event_args) {
			GuiUtils.SetProgressBarValue(toolStripProgressBarDownload, event_args.ProgressPercentage);
		}

		private void OnProgressGetMeasure(object sender, ProgressChangedEventArgs event_args) {
			GuiUtils.SetProgressBarValue(toolStripProgressBarDownload, event_args.ProgressPercentage);
		}

		private void GridViewSamples_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e) {
		}

		private void tabControlMain_Selecting(object sender, TabControlCancelEventArgs e) {

			// The progress bar doubles as a busy indicator: while it shows less than 100, a
			// transfer is still running and the tab change is cancelled.
			if (toolStripProgressBarDownload.Value < 100) {
				e.Cancel = true;
			}
			else {
				HandleTabBehaviourOnStartEvent();
			}
		}


		/// <summary>
		/// Live polling is paused on every tab change. Only the live tab branch starts it again,
		/// through HandleLiveTab.
		/// </summary>
		private void HandleTabBehaviourOnStartEvent() {

			_timer_live.PauseIfRunning();

			var tab_name = this.tabControlMain.SelectedTab.Name;
			switch (tab_name) {
				case "tabPageMeasurement":
					// Measurements are reloaded only when they are flagged as stale and the device
					// is connected.
					if (_measurementsToBeUpdated && _smp.comms.is_connected) {
						this.reloadMeasurementsNonBlocking();
					}
					// Exposes this form to scripts running in the page, as is done for the control
					// center browser below.
					this.webBrowserMeasurementInformation.ObjectForScripting = this;
					break;


				case "tabPageSnapshots":
					ReloadSnapshots();
					break;

				case "tabPageLive":
					HandleLiveTab();
					break;

				case "tabPageControlCenter":
					this.webBrowserControlCenter.ObjectForScripting = this;
					break;

				default:
					break;
			}
		}

		private void HandleLiveTab() {
			// The map page is loaded only while the browser is still empty and an internet check
			// passes. After that it waits at most 3 seconds, in 100 ms steps, for the document to
			// finish loading.
			if (this.webBrowserLive.DocumentText == "" && NetUtils.InternetConnectionCheckPasses()) {
				this.webBrowserLive.DocumentText = Properties.Resources.geocoding_simple3;

				Waiter wait = new Waiter(3 * 1000);
				while (!wait.hit && this.webBrowserLive.ReadyState != WebBrowserReadyState.Complete) {
					wait.WaitForMs(1 * 100);
				}
			}
			if (this._smp.comms.is_connected) {
				// Restarts polling when it was paused by HandleTabBehaviourOnStartEvent or was
				// never enabled.
				if (_timer_live.Paused || (_timer_live.Enabled == false)) {
					EnableLiveTimer();
				}
				GuiUtils.EnableControl(this.buttonMakeScreenshot);

				// Limpia las charts
				GuiUtils.CallMethodThatUpdatesControlUI(this.chartLive, GUI_ClearLiveCharts);
				_spectrogram.Clear(ref pictureBoxSpectrogram);
			}
		}

		private void ReloadSnapshots() {
			// Snapshots are fetched only when marked stale and the device is connected. Results
			// arrive through OnTableSnapshotsComplete and progress through OnProgressGetMeasure.
			if (_screenShotsToBeUpdated && _smp.comms.is_connected) {
				this._smp.user_data.GetSnapshots(OnTableSnapshotsComplete, OnProgressGetMeasure);
			}
		}

		private void batteryIndicatorUpdate(Indicator indicator) {
			var perc = _smp.battery.getChargePercentage();
			// A negative percentage is treated as no reading and leaves the indicator as it was.
			// The value is assigned only when it differs, to avoid needless redraws.
			if (perc >= 0) {
				if (indicator.Value != perc) {
					indicator.Value = perc;
				}

				if (_smp.battery.is_plugged) {
					indicator.Caption = Properties.Resources.charging;
				}
				else {
					indicator.Caption = string.Empty;
				}
			}
		}

		/// <summary>
		/// Runs on the worker thread that each timer tick starts. The timeout is the timer
		/// interval, used both for taking the lock and for every device request made here.
		/// </summary>
		private void RetrieveNewLiveData(int timeout_ms = 1000) {
			bool taken = false;
			bool status_tick = false;
			try {
				taken = _new_live_data_retriever_lock.TryEnter(timeout_ms); // evita que si en un tick no a terminado volver a lanzarse.
				if (taken) {
					if (_closing_form == false) {

						// While frozen, no sample or voltage is requested. Battery, date, status
						// and gain information still refresh.
						if (_liveViewFreeze == false) {
							// A time-domain sample is requested until a status reply says the
							// probe is in FFT mode, including before any status has arrived.
							if (_answerLastStatus == null || _answerLastStatus.data_type != ProbeSpecs.Probes.DataType.FFT) {
								_smp.probe.GetSampleTime(this.op_LiveViewGetSampleComplete, timeout_ms);
							}
							else if (_answerLastStatus.data_type == ProbeSpecs.Probes.DataType.FFT) {
								// If the axis radio buttons changed since the last tick, the
								// spectrogram is cleared so rows from different axes are not
								// mixed. The selection is then read back, and T is used when none
								// of X, Y or Z is checked.
								if (_fft_axis == Axis.T && !radioButtonFFTAxisT.Checked) {
									_spectrogram.Clear(ref pictureBoxSpectrogram);
								}
								if (_fft_axis == Axis.X && !radioButtonFFTAxisX.Checked) {
									_spectrogram.Clear(ref pictureBoxSpectrogram);
								}
								if (_fft_axis == Axis.Y && !radioButtonFFTAxisY.Checked) {
									_spectrogram.Clear(ref pictureBoxSpectrogram);
								}
								if (_fft_axis == Axis.Z && !radioButtonFFTAxisZ.Checked) {
									_spectrogram.Clear(ref pictureBoxSpectrogram);
								}

								if (radioButtonFFTAxisX.Checked) {
									_fft_axis = Axis.X;
								}
								else if (radioButtonFFTAxisY.Checked) {
									_fft_axis = Axis.Y;
								}
								else if (radioButtonFFTAxisZ.Checked) {
									this._fft_axis = Axis.Z;
								}
								else {
									this._fft_axis = Axis.T;
								}

								_smp.probe.GetSampleFFT(_fft_axis, this.op_LiveViewGetSampleComplete, timeout_ms);
							}

							// Voltages are only polled in administration mode.
							if (this._mode == UI.administration) {
								_smp.probe.GetVolts(this.op_GetVoltageComplete, timeout_ms);
							}
						}

						// Actualiza el indicador de batería en el Tab de Live View.
						GuiUtils.CallMethodThatUpdatesControlUI(this.tabControlMain, UpdateLiveBatteryIndicator);

						GuiUtils.SetText(this.labelLiveDate, DateTime.Now.ToString());

						status_tick = !status_tick;
						if (status_tick) {
							if (this._mode == UI.administration) {
								_tab_probe.ReloadProbeInfo();
							}
							// The status reply is handled by GUI_UpdateUIOnNewMeasurementStatus,
							// which stores _answerLastStatus, the value the FFT branch above
							// reads.
							_smp.probe.GetMeasurementStatus(this.op_GetMeasurementstatusComplete, timeout_ms);
						}

						SetProbeTabGainInfo();
					}
				}
				else {
					// Reached when the previous tick still held the lock for the whole timeout,
					// meaning a round trip took longer than the timer interval.
					DebugUtils.Trace(string.Format("Live data: skipped one timer tick, period too low. Current _timer_live.Interval = {0} ms", _timer_live.Interval));
				}

			}
			catch (Exception e) {
				ExceptionUtils.ReportProblem(e);
			}
			finally {
				// The lock is released only when this call took it, so a skipped tick never
				// releases a lock held by another thread.
				if (taken) _new_live_data_retriever_lock.Exit();
			}
		}

		/// <summary>
		/// UI timer handler that does no device work itself: it starts a new thread for each tick
		/// so that slow replies do not block the UI thread.
		/// </summary>
		private void timerLive_Tick(object sender, EventArgs e) {
			// When disconnected, the controls are switched to the disconnected state and no
			// polling is started.
			if (_smp.comms.is_connected == false) {
				GuiUtils.CallMethodThatUpdatesControlUI(this, GUI_SetDeviceDisconnectedControls);
				return;
			}

			// Stops the timer once the form is closing, so no new worker threads are started.
			if (_closing_form) { _timer_live.Enabled = false; return; }


			Thread th = new Thread(() => RetrieveNewLiveData((int)_timer_live.Interval));
			th.Start();
		}

		/// <summary>
		/// Applies one measurement status reply to the live tab. Error replies and replies that do
		/// not parse as ReplyMeasureStatus are ignored.
		/// </summary>
		private void GUI_UpdateUIOnNewMeasurementStatus(DeviceOperationEventArgs event_args) {
			if (event_args.answer == null || event_args.answer.is_error_reply) {
				return;
			}
			Smp2Commands.ReplyMeasureStatus answer;

			if (!event_args.answer.GetTypedResult<ReplyMeasureStatus>(out answer)) {
				return;
			}
			// A change in span, limit, filter, field or filtering makes the existing spectrogram
			// rows inconsistent, so it is cleared. The first status reply has nothing to compare
			// against and never clears it.
			if (this._answerLastStatus != null) {
				if ((this._answerLastStatus.probe_span != answer.probe_span) ||
					(this._answerLastStatus.probe_limit != answer.probe_limit) ||
					(this._answerLastStatus.probe_filter != answer.probe_filter) ||
					(this._answerLastStatus.field != answer.field) ||
					(this._answerLastStatus.filtering != answer.filtering)) {
					this._spectrogram.Clear(ref pictureBoxSpectrogram);
				}
			}

			this._answerLastStatus = answer;
			// A serial different from the one the probe tab knows means another probe is attached,
			// so probe info is reloaded and the charts are cleared.
			if (answer.probe_serial != _tab_probe.serial) {
				this._tab_probe.ReloadProbeInfo();

				GUI_ClearLiveCharts();
			}
			labelLiveProbeSerial.Text = answer.probe_serial;

			setButtonMeasureState(answer.is_logging);
			_unitsDisplayedOnSMP = answer.display_units;
			_FieldTypeDisplayedOnSMP = answer.filtering;

			buttonStartStopMeasurement.Enabled = answer.probe_connected;
			buttonFreeze.Enabled = answer.probe_connected;

			if (answer.is_logging) {
				this.labelEllapsedTimeValue.Visible = true;
				labelEllapsedTime.Visible = true;
				var time_s = String.Empty;
				// With a set duration, progress is shown as a percentage using integer division.
				// For example, 90 s elapsed of 3600 s gives "2%". With a duration of zero, the
				// elapsed time is formatted as a time instead.
				if (answer.measurement_time_sec != 0) {
					time_s = (100 * answer.ellapsed_time / answer.measurement_time_sec).ToString() + "%";
				}
				else {
					time_s = String.Format(new TimeNumberFormatProvider(), "{0:t}", answer.ellapsed_time.ToString());
				}
				if (answer.low_power == true) {
					time_s = string.Format("{0} [{1}]",time_s, Properties.Resources.LowPowerMode);
				}
				labelEllapsedTimeValue.Text = time_s;
			}
			else {
				this.labelEllapsedTimeValue.Visible = false;
				labelEllapsedTime.Visible = false;
			}

			// Settings groups are disabled while the device is logging, here and in the limit,
			// filter, span and field groups below.
			groupBoxLiveGain.Enabled = !answer.is_logging;

			// Only probes with the span feature get the mode group and the FFT controls in
			// ctrl_array. Those controls are shown in FFT mode and hidden otherwise.
			if (ProbeSpecs.ProbeFeatures.hasFeatureSpan(answer.probe_serial)) {
				groupBoxLiveMode.Visible = true;

				chartLive.Visible = true;

				groupBoxLiveMode.Enabled = !answer.is_logging;
				Control[] ctrl_array = {
							 this.radioButtonFFTAxisT,
							 this.radioButtonFFTAxisX,
							 this.radioButtonFFTAxisY,
							 this.radioButtonFFTAxisZ,
							 this.labelFFTAxis,
							 this.labelCursorFFT,
							 this.buttonLiveMaxhold,
							 this.panelSpectrogram,
							 this.toggleSwitchFFTStats,
                             this.labelFftAdvanced,
						};


				if (answer.data_type == ProbeSpecs.Probes.DataType.FFT) {
					GuiUtils.ShowControl(ctrl_array);

					// In FFT mode the statistics toggle swaps between the averaged spectrum
					// viewer, with its export button, and the plain live chart.
					GuiUtils.SetControlVisibility(this.buttonExportChart, this.toggleSwitchFFTStats.Checked);

					GuiUtils.SetControlVisibility(this.spectrumAveragerViewerControl_Live, this.toggleSwitchFFTStats.Checked);
					GuiUtils.SetControlVisibility(this.chartLive, !this.toggleSwitchFFTStats.Checked);
					GuiUtils.SetControlVisibility(this.listViewLiveChartLimitLines, listViewLiveChartLimitLines.Visible);

				}
				else {
					GuiUtils.HideControl(ctrl_array);
					GuiUtils.HideControl(this.spectrumAveragerViewerControl_Live);
					GuiUtils.HideControl(this.buttonExportChart);
				}

				// The button matching the current data type is highlighted; the other two get the
				// default text color.
				GuiUtils.SetControlForecolor(new Tuple<Control, Color>(this.buttonLiveTemporal, answer.data_type == ProbeSpecs.Probes.DataType.Temporal ? Corporate.Bravevik.Colors.CYLAVAN_ORANGE : Color.FromKnownColor(KnownColor.ControlText))
										   , new Tuple<Control, Color>(this.buttonLiveFrequencial, answer.data_type == ProbeSpecs.Probes.DataType.FFT ? Corporate.Bravevik.Colors.CYLAVAN_ORANGE : Color.FromKnownColor(KnownColor.ControlText))
										   , new Tuple<Control, Color>(this.buttonLiveFrequencialLog, answer.data_type == ProbeSpecs.Probes.DataType.CHP ? Corporate.Bravevik.Colors.CYLAVAN_ORANGE : Color.FromKnownColor(KnownColor.ControlText)));

			}
			else {
				GuiUtils.HideControl(this.groupBoxLiveMode, this.buttonLiveMaxhold, this.panelSpectrogram, this.spectrumAveragerViewerControl_Live);
				GuiUtils.ShowControl(this.chartLive);
				GuiUtils.HideControl(this.labelCursorFFT);
			}

			GuiUtils.HideControl(this.Label_Max_hold_seconds);
			// The button's Tag records the current max hold state as the enum name. The
			// hold-seconds label appears only on firmware at or above FEATURE_MAX_HOLD_LENGTH.
			if (answer.FFTavg == ProbeSpecs.WP10_common.FFTAvg.MaxHold) {
				GuiUtils.SetTag(this.buttonLiveMaxhold, ProbeSpecs.WP10_common.FFTAvg.MaxHold.ToString());
				GuiUtils.SetControlForecolor(this.buttonLiveMaxhold, Corporate.Bravevik.Colors.CYLAVAN_ORANGE);

				if (_smp.system.fw_version >= Smp.Smp2Specs.FEATURE_MAX_HOLD_LENGTH) {
					GuiUtils.ShowControl(this.Label_Max_hold_seconds);
					GuiUtils.SetText(this.Label_Max_hold_seconds, String.Format(new TimeNumberFormatProvider(), "{0:t}", answer.max_hold_sec));
				}
			}
			else {
				GuiUtils.SetTag(this.buttonLiveMaxhold, ProbeSpecs.WP10_common.FFTAvg.NoMaxHold.ToString());
				GuiUtils.SetControlForecolor(this.buttonLiveMaxhold, Color.FromKnownColor(KnownColor.ControlText));
			}

			// The limit list is shown only when the probe offers more than one limit, and its
			// selection follows probe_limit from the status.
			if (_smp.probe.limits.Count <= 1) {
				GuiUtils.HideControl(this.groupBoxLiveLimitList);
			}
			else {
				GuiUtils.SetControlEnabledState(this.groupBoxLiveLimitList, !answer.is_logging);
				GuiUtils.ShowControl(this.groupBoxLiveLimitList);
				GuiUtils.setDataSource(this.listBoxLimit, _smp.probe.limits);
				GuiUtils.ListBoxSetSelected(this.listBoxLimit, answer.probe_limit);
			}

			// The filter group is shown for probes with the filter feature, except serials
			// containing the excluded model text. The button matching probe_filter is highlighted.
			if (ProbeSpecs.ProbeFeatures.hasFeatureFilter(answer.probe_serial) && !answer.probe_serial.Contains("WP15")) {
				GuiUtils.ShowControl(this.groupBoxLiveFilter);
				GuiUtils.SetControlEnabledState(this.groupBoxLiveFilter, !answer.is_logging);

				GuiUtils.SetControlForecolor(new Tuple<Control, Color>(this.buttonExpansionFilter1Hz, answer.probe_filter == ProbeSpecs.WP10_common.Filter.OneHz ? Corporate.Bravevik.Colors.CYLAVAN_ORANGE : Color.FromKnownColor(KnownColor.ControlText))
										   , new Tuple<Control, Color>(this.buttonExpansionFilter10Hz, answer.probe_filter == ProbeSpecs.WP10_common.Filter.TenHz ? Corporate.Bravevik.Colors.CYLAVAN_ORANGE : Color.FromKnownColor(KnownColor.ControlText))
										   , new Tuple<Control, Color>(this.buttonExpansionFilter25Hz, answer.probe_filter == ProbeSpecs.WP10_common.Filter.TwentyFiveHz ? Corporate.Bravevik.Colors.CYLAVAN_ORANGE : Color.FromKnownColor(KnownColor.ControlText))
										   , new Tuple<Control, Color>(this.buttonExpansionFilter100Hz, answer.probe_filter == ProbeSpecs.WP10_common.Filter.OneHundredHz ? Corporate.Bravevik.Colors.CYLAVAN_ORANGE : Color.FromKnownColor(KnownColor.ControlText))
											);
			}
			else {
				GuiUtils.HideControl(this.groupBoxLiveFilter);
			}

			if (ProbeSpecs.ProbeFeatures.hasFeatureSpan(answer.probe_serial)) {
				if (answer.data_type == ProbeSpecs.Probes.DataType.FFT || answer.data_type == ProbeSpecs.Probes.DataType.CHP) {
					this.groupBoxLiveSpan.Visible = true;
					groupBoxLiveSpan.Enabled = !answer.is_logging;

					// Items are not replaced while the drop-down is open. The handler is detached
					// during repopulation so that setting the selection does not send a span
					// change back to the device.
					if (!comboBoxExpBoardSpan.DroppedDown) {
						comboBoxExpBoardSpan.SelectedIndexChanged -= new EventHandler(comboBoxExpBoardSpan_SelectedIndexChanged);
						GuiUtils.ComboBoxSetItems(comboBoxExpBoardSpan, _smp.probe.spans_available, answer.probe_span);
						comboBoxExpBoardSpan.SelectedIndexChanged += new EventHandler(comboBoxExpBoardSpan_SelectedIndexChanged);
					}
				}
				else {
					this.groupBoxLiveSpan.Visible = false;
				}
			}
			else {
				this.groupBoxLiveSpan.Visible = false;
			}

			if (ProbeSpecs.ProbeFeatures.hasFeatureFieldType(answer.probe_serial)) {
				this.groupBoxLiveViewStaticVariable.Visible = true;



				// Highlights by _FieldTypeDisplayedOnSMP, which was set from answer.filtering
				// earlier in this method.
				GuiUtils.SetControlForecolor(new Tuple<Control, Color>(this.buttonLiveStaticVariableField, _FieldTypeDisplayedOnSMP == Physics.EmData.Filtering.RawPower ? Corporate.Bravevik.Colors.CYLAVAN_ORANGE : Color.FromKnownColor(KnownColor.ControlText))
										   , new Tuple<Control, Color>(this.buttonLiveStaticField, _FieldTypeDisplayedOnSMP == Physics.EmData.Filtering.Static ? Corporate.Bravevik.Colors.CYLAVAN_ORANGE : Color.FromKnownColor(KnownColor.ControlText))
										   , new Tuple<Control, Color>(this.buttonLiveVariableField, _FieldTypeDisplayedOnSMP == Physics.EmData.Filtering.Variable ? Corporate.Bravevik.Colors.CYLAVAN_ORANGE : Color.FromKnownColor(KnownColor.ControlText))
										   );
			}
			else {
				this.groupBoxLiveViewStaticVariable.Visible = false;
			}

			if (ProbeSpecs.ProbeFeatures.hasFeatureFieldSelect(answer.probe_serial)) {
				GuiUtils.ShowControl(this.groupBoxLiveField);
				GuiUtils.SetControlEnabledState(this.groupBoxLiveField, !answer.is_logging);

				// The H units listed here highlight the H button, and any other unit highlights E.
				switch (_unitsDisplayedOnSMP) {
					case Physics.FieldUnits.Units.A_per_m:
					case Physics.FieldUnits.Units.micro_Tesla:
					case Physics.FieldUnits.Units.nano_Tesla:
					case Physics.FieldUnits.Units.pico_Tesla:
					case Physics.FieldUnits.Units.Gauss:
					case Physics.FieldUnits.Units.mili_Gauss:
						GuiUtils.SetControlForecolor(this.buttonExpansionFieldH, Corporate.Bravevik.Colors.CYLAVAN_ORANGE);
						GuiUtils.SetControlForecolor(this.buttonExpansionFieldE, Color.FromKnownColor(KnownColor.ControlText));
						break;

					default:
						GuiUtils.SetControlForecolor(this.buttonExpansionFieldE, Corporate.Bravevik.Colors.CYLAVAN_ORANGE);
						GuiUtils.SetControlForecolor(this.buttonExpansionFieldH, Color.FromKnownColor(KnownColor.ControlText));
						break;
				}
			}
			else {
				GuiUtils.HideControl(this.groupBoxLiveField);
			}
		}

		private void op_GetMeasurementstatusComplete(object sender, DeviceOperationEventArgs event_args) {
			// Device callbacks may arrive off the UI thread, so the status is marshalled to
			// GUI_UpdateUIOnNewMeasurementStatus.
			GuiUtils.CallMethodThatUpdatesControlUI<DeviceOperationEventArgs>(this, GUI_UpdateUIOnNewMeasurementStatus, event_args);
		}

		private void comboBoxExpBoardSpan_SelectedIndexChanged(object sender, EventArgs e) {
			// A null selection, such as during repopulation, sends nothing. Otherwise the selected
			// item is cast to a Span value and sent to the device.
			if (comboBoxExpBoardSpan.SelectedItem != null) {
				_smp.expansion_400k.SetProbeWP10Span((ProbeSpecs.Probes.Span)comboBoxExpBoardSpan.SelectedItem);
			}
		}

		/// <summary>
		/// Returns true whenever the reply parses as ReplyProbeSampleGet, even when the tab is not
		/// updated. Null, empty and unparsable replies return false.
		/// </summary>
		private bool Live_ProcessNewCmdProbeSampleGet(DeviceOperationEventArgs event_args) {
			bool goodAnswer = false;
			if (Smp.DeviceOperationEventArgs.IsEmptyOrNull(event_args)) {
				DebugUtils.Trace("ERROR - NULL or empty answer in Live_ProcessNewCmdProbeSampleGet");
			}
			else {
				ReplyProbeSampleGet answer;
				if (event_args.answer.GetTypedResult<ReplyProbeSampleGet>(out answer)) {
					// Replies whose message contains "Low power" are not displayed.
					if (!answer.msg.Contains("Low power"))
					{
						// sys_tick marks a fresh sample, and only a new tick value updates the
						// live tab. When the same tick repeats and the device is not logging, a
						// BACK key press is sent to the device.
						if (answer.sys_tick != _last_reply_sample_sys_tick)
						{
							GuiUtils.CallMethodThatUpdatesControlUI<ReplyProbeSampleGet>(this.tabPageLive, GUI_UpdateTabLive, answer);
							_last_reply_sample_sys_tick = answer.sys_tick;
						}
						else if (_answerLastStatus != null && _answerLastStatus.is_logging == false)
						{
							this._smp.keyboard.SendKey(Smp.Keyboard.Key.BACK, null);
						}
					}
					goodAnswer = true;
				}
			}
			return goodAnswer;
		}

	}
}
