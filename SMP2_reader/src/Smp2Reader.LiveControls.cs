/*
 * Event handlers for the main form's live, snapshot and probe controls turn clicks, key presses
 * and list selections into commands on the _smp device object. They also keep the form's shared
 * flags (_screenShotsToBeUpdated, _measurementsToBeUpdated, _currentAction) and the live polling
 * timer in step. Main_Shown must run first: it creates the SMP2 object if none exists, subscribes
 * to its data events, puts the zero and max-hold reset buttons in place of placeholder controls,
 * and creates the ProbeController that the gain combo boxes use. Several handlers pause
 * _timer_live around blocking or modal work and restart it through EnableLiveTimer, which picks a
 * fast or slow polling period.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;

using Smp;
using Smp2Controls;
using GuiControls;

using Physics;
using PhysicsControls;

using Utils;

using ProbeSpecs;
using Smp2Commands;
using System.Drawing.Imaging;

namespace SMP2_reader
{
    public partial class Smp2Reader : Form
    {
        /// <summary>
        /// Shows only the snapshots of the selected measurement; with no measurement selected it
        /// just switches to the second tab. The flag is cleared so the list stays filtered.
        /// buttonSeeAllSnapshots, made visible here, sets the flag back to true and reloads the
        /// full list.
        /// </summary>
        private void buttonShowSnapshots_Click(object sender, EventArgs e)
        {
            if (_ItemMeasureSelectedIndex < 0)
            {
                tabControlMain.SelectedTab = tabControlMain.TabPages[1];
                return;
            }

            _screenShotsToBeUpdated = false;

            // Blocking call: the UI thread waits until the database returns the snapshot rows for
            // this measurement id.
            DataTable dataSnapshots = _smp.user_data.GetSnapshotsByMeasIdBlocking(_ItemMeasureSelectedTag.id);
            buttonSeeAllSnapshots.Visible = true;
            GUI_ListViewSnapshotsFill(dataSnapshots);
            tabControlMain.SelectedTab = tabControlMain.TabPages[1];
        }

        /// <summary>
        /// The Tag string is the state that buttonStartStopMeasurement_Click reads. Only "started"
        /// is ever compared, so any other tag value leads to the start branch.
        /// </summary>
        void setButtonMeasureState(bool state)
        {
            if (state == true)
            {
                buttonStartStopMeasurement.Tag = "started";
                buttonStartStopMeasurement.SetText(Properties.Resources.Stop_logging);
            }
            else
            {
                buttonStartStopMeasurement.Tag = "stoped";
                buttonStartStopMeasurement.SetText(Properties.Resources.Start_logging);
            }
        }

        /// <summary>
        /// Two checks run before any command is sent. Logging is refused in spatial-average
        /// sampling mode, and it is refused unless the zero is valid or still in progress. After
        /// that the button is disabled and relabelled, and its Tag chooses between stop and start.
        /// On failure the Tag is left unchanged, so the next click sends the same command again.
        /// </summary>
        private void buttonStartStopMeasurement_Click(object sender, EventArgs e)
        {
            if (_answerLastStatus != null && _answerLastStatus.sampling_mode == Probes.SamplingMode.SPATIAL_AVG)
            {
                // A new, never-shown TopMost form is used as the message box owner, so the box
                // opens above other windows.
                Form f = new Form() { TopMost = true };
                MessageBox.Show(f,
                        Properties.Resources.Log_in_spatial_average_is_not_compatible_with_live_view,
                        Properties.Resources.InformationTitle,
                        MessageBoxButtons.OK);
                return;
            }

            // IN_PROGRESS is accepted as well as VALID, so logging can start while a zero is still
            // running.
            if( ( button_live_zero.zero_status != ProbeSpecs.WP15.OffsetStatus.IN_PROGRESS)  &&
                ( button_live_zero.zero_status != ProbeSpecs.WP15.OffsetStatus.VALID))
            {
                Form f = new Form() { TopMost = true };
                MessageBox.Show(f,
                        Properties.Resources.Please_ensure_the_zero_has_been_done,
                        Properties.Resources.InformationTitle,
                        MessageBoxButtons.OK);
                return;
            }

            useWaitCursor(true);
            buttonStartStopMeasurement.SetControlEnabledState(false);

            // With frequency data the button reads "FFT saving" while the blocking command runs;
            // otherwise it reads "Stop logging".
            if (_answerLastStatus != null && _answerLastStatus.data_type == Probes.DataType.FREQUENTIAL)
            {
                buttonStartStopMeasurement.SetText(Properties.Resources.FFTSaving);
            }
            else
            {
                buttonStartStopMeasurement.SetText(Properties.Resources.Stop_logging);
            }

            if (((Button)sender).Tag.ToString() == "started")
            {
                var stop_op = new DeviceOperation(new CommandMeasureStop(3000), _smp.comms);
                // RunBlocking keeps the UI thread waiting until the device answers;
                // setButtonMeasureState flips the label and Tag only on success.
                if (stop_op.RunBlocking().is_success)
                {
                    setButtonMeasureState(false);
                }
                else
                {
                    Form f = new Form() { TopMost = true };
                    MessageBox.Show(f,
                        Properties.Resources.Unable_to_stop_measurement);
                }
            }
            else
            {
                // _currentAction is set to log before the start command is sent, so it stays set
                // even if the start fails.
                _currentAction = actions.log;
                var start_op = new DeviceOperation(new CommandMeasureStart(10000, textBoxMeasurementName.Text),_smp.comms);                
                if (start_op.RunBlocking().is_success)
                {
                    setButtonMeasureState(true);
                    // After a successful start, the live field values and charts are cleared so
                    // the new log begins from empty displays.
                    groupBoxLiveFieldValues.CallMethodThatUpdatesControlUI(GUI_LiveFieldClear);
                    chartLive.CallMethodThatUpdatesControlUI(GUI_ClearLiveCharts);
                }
                else
                {
                    Form f = new Form() { TopMost = true };
                    MessageBox.Show(f,
                        Properties.Resources.errorSendingCommand);
                }
            }

            // The button is re-enabled and the wait cursor removed on every path, whether the
            // command succeeded or failed.
            buttonStartStopMeasurement.SetControlEnabledState(true);
            useWaitCursor(false);
        }


        private void buttonSeeAllSnapshots_Click(object sender, EventArgs e)
        {
            _screenShotsToBeUpdated = true;
            ReloadSnapshots();
        }
     
        private void buttonFactoryEraseAllData_Click(object sender, EventArgs e)
        {
            // Nothing is erased unless the device is connected and the user answers OK.
            if (_smp.comms.is_connected && DialogResult.OK == MessageBox.Show(Properties.Resources.are_you_sure, Properties.Resources.InformationTitle, MessageBoxButtons.OKCancel))
            {
                SplashScreen.SplashScreen.ShowSplashScreen();
                SplashScreen.SplashScreen.SetStatus(Properties.Resources.Wait_for_the_data_to_be_deleted_This_may_take_a_while);
                useWaitCursor(true);                
                _indexItemListViewMeasurementToGetSamplesInformation = -2; // Prevent databse from updating the list

                // Short blocking pause after the index change, before the system lock is taken and
                // the erase begins.
                Waiter.BlockingWait(300);

                // DeleteAllData runs between Lock and Unlock of the device system and is given no
                // completion callback.
                _smp.system.Lock();
                _smp.disk.DeleteAllData(null);
                _smp.system.Unlock();


                useWaitCursor(false);
                // Both update flags are raised so that later refreshes reload the now-empty
                // screenshot and measurement lists.
                _screenShotsToBeUpdated = true;
                _measurementsToBeUpdated = true;
                _currentAction = actions.deleteAllData;

                UpdateMeasurementTextbox(null);
                // The local sample count is reset to zero and shown, rather than being read back
                // from the device.
                _samplesNumber = 0;
                textBoxSamples.SetText(_samplesNumber.ToString());

                GUI_RefreshInfoSamples();
                // Disk statistics are reloaded so the free-space figures reflect the erase.
                _smp.disk.LoadDiskStats(null);
                SplashScreen.SplashScreen.CloseForm();
            }
        }

        private void buttonMakeSnapshot_Click(object sender, EventArgs e)
        {
            // The screenshot button stays disabled until SendKeySnapshotsOperationComplete runs,
            // so a second request cannot be sent while one is pending.
            _screenShotsToBeUpdated = true;
            buttonMakeScreenshot.DisableControl();
             // The screenshot is asked for by sending a remote-command key to the device keyboard,
             // with a completion callback.
             _smp.keyboard.SendKey(Smp.Keyboard.Key.REMOTE_COMMAND_SCREENSHOT, SendKeySnapshotsOperationComplete);
            _currentAction = actions.screenshot;

        }

        /// <summary>
        /// Completion callback for the screenshot key. It re-enables the button without reading the
        /// result in event_args, so failures also unlock it.
        /// </summary>
        void SendKeySnapshotsOperationComplete(object sender,
                                                        DeviceOperationEventArgs event_args)
        {
            buttonMakeScreenshot.EnableControl();
        }

        /// <summary>
        /// Switches the probe to the E field and clears the live charts, since traces already drawn
        /// belong to the previous field.
        /// </summary>
        private void buttonExpansionFieldE_Click(object sender, EventArgs e)
        {
            _smp.probe.SetField(EmData.Field.E, null);
            chartLive.CallMethodThatUpdatesControlUI(GUI_ClearLiveCharts);
        }

        /// <summary>
        /// Same as the E handler, for the H field.
        /// </summary>
        private void buttonExpansionFieldH_Click(object sender, EventArgs e)
        {
            _smp.probe.SetField(EmData.Field.H, null);

            chartLive.CallMethodThatUpdatesControlUI(GUI_ClearLiveCharts);
        }

        /// <summary>
        /// The four filter handlers differ only in the filter value. Each passes a null callback,
        /// so no completion is handled here.
        /// </summary>
        private void buttonExpansionFilter1Hz_Click(object sender, EventArgs e)
        {
            _smp.expansion_400k.SetProbeWP10Filter(WP10_common.Filter.FILTER_1Hz, null);
        }

        private void buttonExpansionFilter10Hz_Click(object sender, EventArgs e)
        {
            _smp.expansion_400k.SetProbeWP10Filter(WP10_common.Filter.FILTER_10Hz, null);
        }

        private void buttonExpansionFilter25Hz_Click(object sender, EventArgs e)
        {
            _smp.expansion_400k.SetProbeWP10Filter(WP10_common.Filter.FILTER_25Hz, null);
        }

        private void buttonExpansionFilter100Hz_Click(object sender, EventArgs e)
        {
            _smp.expansion_400k.SetProbeWP10Filter(WP10_common.Filter.FILTER_100Hz, null);
        }

        private void GridViewSamples_MouseUp(object sender, MouseEventArgs e)
        {
        }

        private void buttonGainHigh_Click(object sender, EventArgs e)
        {
            // The high-gain button selects fixed level 0 and the low-gain button fixed level 1.
            _smp.probe.SetGain(Probes.GainMode.FIXED, 0);
        }

        private void buttonGainLow_Click(object sender, EventArgs e)
        {
            _smp.probe.SetGain(Probes.GainMode.FIXED, 1);
        }

        private void buttonGainAuto_Click(object sender, EventArgs e)
        {
            // Auto mode is sent with a level of 0.
            _smp.probe.SetGain(Probes.GainMode.AUTO, 0);
        }

        /// <summary>
        /// Ctrl+Alt+D switches to administration mode. On the live tab with frequency data, Ctrl
        /// plus an arrow key is sent to the device as a key press. Keys are compared by KeyCode,
        /// without modifiers (Mono's KeyValue keeps the modifier bits).
        /// </summary>
        private void Main_KeyDown(object sender, KeyEventArgs e)
        {
            // This check runs on any tab and does not return, so the tab-specific checks below
            // still run for the same key press.
            if (e.Alt && e.Control && e.KeyCode == Keys.D) //ctrl + alt + d, DEBUG
            {
                _mode = UI.administration;

                updateUIMode();
            }

            // Tabs are recognised by their designer Name strings. The arrow keys are forwarded
            // only when the last status reports frequency data.
            if (tabControlMain.SelectedTab.Name == "tabPageLive" && e.Control)
            {
                if (_answerLastStatus != null && _answerLastStatus.data_type == Probes.DataType.FREQUENTIAL)
                {
                    switch (e.KeyCode)
                    {
                        case Keys.Left:
                            _smp.keyboard.SendKey(Smp.Keyboard.Key.LEFT);
                            // Marking the key handled stops the arrow from also moving focus or
                            // selection in the form.
                            e.Handled = true;
                            break;
                        case Keys.Up:
                            _smp.keyboard.SendKey(Smp.Keyboard.Key.UP);
                            e.Handled = true;
                            break;
                        case Keys.Right:
                            _smp.keyboard.SendKey(Smp.Keyboard.Key.RIGHT);
                            e.Handled = true;
                            break;
                        case Keys.Down:
                            _smp.keyboard.SendKey(Smp.Keyboard.Key.DOWN);
                            e.Handled = true;
                            break;
                        // Builds one image stacked vertically from the live chart, then the
                        // spectrum averager snapshot if one is available, then the spectrogram if
                        // it is visible, and puts the result on the clipboard.
                        case Keys.C: //ctrl + c
                            {
                                List<Bitmap> v = new List<Bitmap>();
                                using (MemoryStream ms = new MemoryStream())
                                {
                                    // The chart is rendered as a BMP into memory and decoded. new
                                    // Bitmap(i) copies it because a GDI+ bitmap loaded from a
                                    // stream needs that stream open, and the copy must outlive the
                                    // using blocks.
                                    chartLive.SaveImage(ms, System.Windows.Forms.DataVisualization.Charting.ChartImageFormat.Bmp);
                                    using (Bitmap i = new Bitmap(ms))
                                    {
                                        v.Add(new Bitmap(i));
                                    }
                                }
                                if (_answerLastStatus!=null && _answerLastStatus.data_type == Probes.DataType.FREQUENTIAL)
                                {
                                    Bitmap bmp;
                                    if (spectrumAveragerViewerControl_Live.GetSnapshot(out bmp))
                                    {
                                        v.Add(bmp);
                                    }
                                }
                                if (pictureBoxSpectrogram.Visible) //If spectrogram is being used
                                {
                                    // The spectrogram is copied so the list holds its own bitmap,
                                    // not the one the picture box is showing.
                                    v.Add(new Bitmap(pictureBoxSpectrogram.Image));
                                }
                                Bitmap bitmap;
                                // The clipboard is set only when the images were combined
                                // successfully.
                                if (ImageManipulation.CreateOneImageFromMany(v, ImageManipulation.ImageStacking.Vertically, 20, out bitmap))
                                {
                                    // Not disposed: Mono's clipboard keeps the bitmap itself and reads it when
                                    // another program pastes.
                                    Clipboard.SetImage(bitmap);
                                }
                            }
                            break;
                    }
                }
            }
            // On the snapshots tab, Ctrl+C copies the displayed image as it is; nothing happens
            // when no image is loaded.
            if (tabControlMain.SelectedTab.Name == "tabPageSnapshots")
            {
                if (pictureBoxScreenshots.Image != null && (e.Control && e.KeyCode == Keys.C)) //ctrl + c
                {
                    Clipboard.SetImage(pictureBoxScreenshots.Image);
                }
            }
            // On the measurement tab, Ctrl+C copies chart1 only when a measurement is selected,
            // using the same stream-and-copy steps as the live chart.
            if (tabControlMain.SelectedTab.Name == "tabPageMeasurement")
            {
                if (_ItemMeasureSelectedIndex >= 0 && (e.Control && e.KeyCode == Keys.C)) //ctrl + c
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        chart1.SaveImage(ms, System.Windows.Forms.DataVisualization.Charting.ChartImageFormat.Bmp);
                        using (Bitmap i = new Bitmap(ms))
                        {
                            Clipboard.SetImage(new Bitmap(i));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Administration mode shows the voltage group, the live gain group and the live chart.
        /// Basic mode hides only the voltage group and leaves the other two as they were.
        /// </summary>
        void updateUIMode()
        {
            if (_mode == UI.administration)
            {
                groupBoxVoltage.Visible = true;
                groupBoxLiveGain.Visible = true;
                chartLive.Visible = true;
            }
            else
            { //basic mode
                groupBoxVoltage.Visible = false;
            }
        }

        /// <summary>
        /// Selection follows the Up and Down keys when some item is selected.
        /// </summary>
        private void listViewSnapshots_KeyUp(object sender, KeyEventArgs e)
        {
            if ((e.KeyValue == (int)Keys.Down || e.KeyValue == (int)Keys.Up) && (sender as ListView).SelectedItems.Count > 0)//Down and Up
            {
                // Runs on KeyUp, when the list has already moved its selection, so the first
                // selected index is the new row.
                _lineSnapshotsSelected = (sender as ListView).SelectedItems[0].Index;
                pictureBoxScreenshotsShowPicture();
            }
        }

        /// <summary>
        /// Shows the screenshot of the selected row, disabling the list while it loads. A file
        /// already in the local folder is shown at once and the list is re-enabled. Otherwise the
        /// file is requested from the device disk with OnImageDownloadComplete as callback, the
        /// picture is cleared, and the list is left disabled with the wait cursor on.
        /// </summary>
        void pictureBoxScreenshotsShowPicture()
        {
            listViewSnapshots.Enabled = false;
            listViewSnapshots.Items[_lineSnapshotsSelected].Selected = true;

            // The file name is read from the column keyed "file_name", so reordering the columns
            // does not change which cell is read.
            string filename = listViewSnapshots.Items[_lineSnapshotsSelected].SubItems[listViewSnapshots.Columns.IndexOfKey("file_name")].Text;
            string file = Screenshot.getLocalPath(filename);
            if (File.Exists(file))
            {
                pictureBoxScreenshots.ImageLocation = file;
                useWaitCursor(false);
                listViewSnapshots.Enabled = true;
                listViewSnapshots.Focus();
            }
            else
            {
                _smp.disk.GetFile(filename, OnImageDownloadComplete, file_transfer_progress);
                pictureBoxScreenshots.Image = null;
                useWaitCursor(true);
                listViewSnapshots.Focus();
            }
        }

        private void listBoxLimit_MouseDown(object sender, MouseEventArgs e)
        {
            // Does nothing when the probe has no limits. Otherwise the live timer is paused so
            // polling does not run during the blocking limit change.
            if (_smp.probe.limits.Count != 0) //if there are limits
            {
                useWaitCursor(true);
                _timer_live.PauseIfRunning();
                // Only a press inside the rectangle of the already selected row sends a limit. A
                // press elsewhere only pauses and resumes the timer.
                if ((listBoxLimit.SelectedIndex >= 0) && (listBoxLimit.GetItemRectangle(listBoxLimit.SelectedIndex).Contains(e.Location)))
                {
                    if (_smp.comms.is_connected)
                    {
                        _smp.probe.SetLimitBlocking(_smp.probe.limits[listBoxLimit.SelectedIndex]);
                        // Fixed 5000 ms blocking wait after setting the limit, before the live
                        // charts are cleared.
                        Waiter.BlockingWait(5000);
                        chartLive.CallMethodThatUpdatesControlUI(GUI_ClearLiveCharts);

                    }
                }
                // The timer is restarted whenever it is paused at this point, even if it was
                // already paused before this handler ran.
                if (_timer_live.Paused) EnableLiveTimer();
                useWaitCursor(false);
            }
        }

        /// <summary>
        /// Has the System.Timers elapsed signature so TimerUtils.RunDelayedFunction can call it; it
        /// just runs EnableLiveTimer again.
        /// </summary>
        void RecheckLiveTimerPeriod(object source, System.Timers.ElapsedEventArgs e) {
            EnableLiveTimer();
        }

        /// <summary>
        /// Chooses the live polling period and starts or resumes the timer. The fast period is used
        /// when the firmware version is at least the spectrogram minimum or the last status reports
        /// temporal data; otherwise the slow period is used. For example, firmware below the
        /// minimum with frequency data gives the slow period.
        /// </summary>
        void EnableLiveTimer() {
            double period_ms = TIMER_LIVE_SLOW_PERIOD_MS;

            // While system info or the last status is missing, a recheck is scheduled after the
            // fast period. Each later call schedules another, until both are known. The timer is
            // still started below with the period chosen now.
            if (_smp.system.info_is_valid == false || _answerLastStatus == null)
            {
                TimerUtils.RunDelayedFunction(RecheckLiveTimerPeriod, TIMER_LIVE_FAST_PERIOD_MS);
            }

            if (
                   (_smp.system.fw_version >= Smp2Specs.MIN_FW_VERSION_FOR_SPECTROGRAM)
                || (_answerLastStatus != null && _answerLastStatus.data_type == ProbeSpecs.Probes.DataType.TEMPORAL)
                )
            {
                period_ms = TIMER_LIVE_FAST_PERIOD_MS;
            }

            // The interval is changed, and traced, only when it differs from the current one.
            // Repeated calls with the same result just resume the timer.
            if (period_ms != _timer_live.Interval)
            {
                DebugUtils.Trace($"Live timer polling interval set to {period_ms} ms");
                _timer_live.ChangeInterval(period_ms);
            }

            _timer_live.ResumeOrStart();
        }

        /// <summary>
        /// As with limits, only a click on the selected row sends the unit. The conf-changed report
        /// is sent when SetUnitE completes, since each runs on its own thread and the meter must
        /// reload the unit already written. The live timer is re-enabled even when no unit was sent.
        /// </summary>
        private void listBoxUnits_MouseDown(object sender, MouseEventArgs e)
        {
            if (listBoxUnits.SelectedIndex >= 0)
            {
                if (listBoxUnits.GetItemRectangle(listBoxUnits.SelectedIndex).Contains(e.Location))
                {
                    if (_smp.comms.is_connected)
                    {
                        // The callback ignores its arguments and reports the changed measurement
                        // configuration once SetUnitE has completed.
                        _smp.user_data.SetUnitE(listBoxUnits.SelectedIndex, (s, args) => _smp.user_data.ReportMeasureConfChanged(null));
                    }
                }
            }
            // The wait cursor is reset here even though this handler never sets it.
            useWaitCursor(false);

            EnableLiveTimer();
        }

        private void testToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Polling is paused while the modal test dialog runs.
            _timer_live.PauseIfRunning();

            //into this function will be executed all kind of tests: Used only for harware test
            using (FormMWC f = new FormMWC(_smp))
            {
                f.ShowDialog(this);
            }

            //Only start again if pause was due to MWC job
            if (_timer_live.Paused)
            {
                EnableLiveTimer();
            }
        }

        /// <summary>
        /// Pauses polling, shows the expansion-board firmware dialog modally and passes on whether
        /// the update was triggered automatically. The timer is restarted afterwards only if it is
        /// still paused.
        /// </summary>
        private void launchUpdateExpBoardFirmware(bool automatic = false)
        {
            _timer_live.PauseIfRunning();

            using (FormUpdateFirmwareExpBoard f = new FormUpdateFirmwareExpBoard(_smp, automatic))
            {
                f.BringToFront();
                f.ShowDialog();
            }
            
            //Only start again if pause was due to OTA job
            if (_timer_live.Paused)
            {
                 EnableLiveTimer();
            }
        }

        private void updateExpBoardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The battery and probe warning is shown first. Its result is not checked, so the
            // update dialog opens after it whatever the user answers.
            _automaticUpdate.messageShowBatteryAndProbeWarningBeforeUpdate();
            launchUpdateExpBoardFirmware();
        }

        /// <summary>
        /// Refills the gain mode and gain level combo boxes from _tab_probe. Nothing is done while
        /// either box is dropped down, so the user's open list is not rebuilt under them.
        /// </summary>
        void SetProbeTabGainInfo()
        {
            //Only if the combo box isn't used:
            if (!GuiUtils.ComboBoxIsOpen(comboBoxProbeGainValue) &&
                !GuiUtils.ComboBoxIsOpen(comboBoxProbeGainMode))
            {
                //Disable events while changing comboboxes
                comboBoxProbeGainValue.SelectedIndexChanged -= new System.EventHandler(comboBoxProbeGainValue_SelectedIndexChanged);
                // The handlers are removed while the items are set, so that filling the boxes does
                // not send SetGain back to the probe. They are attached again at the end.
                comboBoxProbeGainMode.SelectedIndexChanged -= new System.EventHandler(comboBoxProbeGainMode_SelectedIndexChanged);

                List<int> intlist = new List<int>();
                comboBoxProbeGainMode.ComboBoxSetItems(_tab_probe.accepted_gain_modes, _tab_probe.gain.mode);

                // Levels are listed as 0 to level_count minus 1; for example, level_count 3 gives
                // the items 0, 1 and 2.
                for (int i = 0; i < _tab_probe.gain.level_count; i++)
                {
                    intlist.Add(i);
                }
                comboBoxProbeGainValue.ComboBoxSetItems(intlist, _tab_probe.gain);
                
                // The mode box is enabled only when more than one gain mode is accepted. The level
                // box is enabled only with more than one level and fixed mode.
                comboBoxProbeGainMode.SetControlEnabledState(_tab_probe.accepted_gain_modes.Count > 1);
                comboBoxProbeGainValue.SetControlEnabledState( (_tab_probe.gain.level_count > 1) && 
                                                               (_tab_probe.gain.mode == ProbeSpecs.Probes.GainMode.FIXED));

                comboBoxProbeGainValue.SelectedIndexChanged += new System.EventHandler(comboBoxProbeGainValue_SelectedIndexChanged);
                comboBoxProbeGainMode.SelectedIndexChanged += new System.EventHandler(comboBoxProbeGainMode_SelectedIndexChanged);
            }
        }

        private void comboBoxProbeGainMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Sends the chosen mode together with the level currently shown. Nothing is sent while
            // either box has no selection.
            if (comboBoxProbeGainMode.SelectedItem != null && comboBoxProbeGainValue.SelectedItem != null)
            {
                _tab_probe.SetGain((Probes.GainMode)comboBoxProbeGainMode.SelectedItem, (int)comboBoxProbeGainValue.SelectedItem);
            }
        }

        private void comboBoxProbeGainValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new level is sent only when the controller's current mode is fixed; in auto mode
            // the choice is ignored.
            if ((_tab_probe.gain.mode == Probes.GainMode.FIXED) && (comboBoxProbeGainValue.SelectedItem != null))
            {
                _tab_probe.SetGain(Probes.GainMode.FIXED, (int)comboBoxProbeGainValue.SelectedItem);
            }
        }

        /// <summary>
        /// Every item's checked state is written to the settings and applied to the matching chart1
        /// series ("FFT", "x", "y", "z"), not only the item that changed. Items with other text are
        /// skipped.
        /// </summary>
        private void checkedListBoxFFTAxes_SelectedIndexChanged(object sender, EventArgs e)
        {
            foreach (string axisIndex in checkedListBoxFFTAxes.Items.OfType<string>())
            {
                switch (axisIndex)
                {
                    case ("Total"):
                        {
                            Properties.Settings.Default.FFTChartTotal = checkedListBoxFFTAxes.CheckedItems.Contains(axisIndex);
                            chart1.SerieEnable("FFT", Properties.Settings.Default.FFTChartTotal);
                            break;
                        }

                    case ("X"):
                        {
                            Properties.Settings.Default.FFTChartX = checkedListBoxFFTAxes.CheckedItems.Contains(axisIndex);
                            chart1.SerieEnable("x", Properties.Settings.Default.FFTChartX);
                            break;
                        }

                    case ("Y"):
                        {
                            Properties.Settings.Default.FFTChartY = checkedListBoxFFTAxes.CheckedItems.Contains(axisIndex);
                            chart1.SerieEnable("y", Properties.Settings.Default.FFTChartY);
                            break;

                        }
                    case ("Z"):
                        {
                            Properties.Settings.Default.FFTChartZ = checkedListBoxFFTAxes.CheckedItems.Contains(axisIndex);
                            chart1.SerieEnable("z", Properties.Settings.Default.FFTChartZ);
                            break;
                        }
                }
            }
            // Settings are saved once, after all four axes have been processed.
            Properties.Settings.Default.Save();
        }

        private void buttonLiveTemporal_Click(object sender, EventArgs e)
        {
            useWaitCursor(true);
            // Blocking call: the wait cursor is shown until the probe has switched to temporal
            // data.
            _smp.probe.SetDataTypeBlocking(Probes.DataType.TEMPORAL);
            useWaitCursor(false);
        }

        private void buttonLiveFrequencial_Click(object sender, EventArgs e)
        {
            useWaitCursor(true);
            // Blocking call that switches the probe to frequency data.
            _smp.probe.SetDataTypeBlocking(Probes.DataType.FREQUENTIAL);
            useWaitCursor(false);
        }

        private void buttonLiveMaxhold_Click(object sender, EventArgs e)
        {
            // The button Tag holds the current averaging mode as a string. If it equals MAXHOLD,
            // linear averaging is sent; for any other value, including no Tag, max-hold is sent.
            if (((string)buttonLiveMaxhold.Tag == WP10_common.FFTAvg.MAXHOLD.ToString()))
                _smp.probe.SetExp400kFFTAvg(WP10_common.FFTAvg.LINEAR);
            else
                _smp.probe.SetExp400kFFTAvg(WP10_common.FFTAvg.MAXHOLD);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            checkControlCenterVersion();
        }

        private void Main_Shown(object sender, EventArgs e)
        {
            // Must run before GUI_HideTabPageControlCenter and the live-tab removal below, which
            // record hidden tabs in this list; the live tab page is kept here after being removed
            // from the tab control.
            _my_hidden_tabs = new List<Control>();

            this.CallMethodThatUpdatesControlUI(GUI_SetDeviceDisconnectedControls);
            tabControlMain.CallMethodThatUpdatesControlUI(GUI_HideTabPageControlCenter);
            _my_hidden_tabs.Add(tabPageLive  );
            tabControlMain.TabPages.Remove(tabPageLive);

            maintenanceToolStripMenuItem.HideControl();

            // The test menu is shown or hidden by the liveFieldFullScreen setting.
            testToolStripMenuItem.SetControlVisibility(Properties.Settings.Default.liveFieldFullScreen);

            listViewSnapshots.CallMethodThatUpdatesControlUI(GUI_ListViewSnapshotsInit);
            listViewMeasurement.CallMethodThatUpdatesControlUI(GUI_ListViewMeasurementInit);
            // On first start, when the stored path is empty, it defaults to an "SMP2" folder under
            // the user's Personal folder and is saved.
            if (Properties.Settings.Default.localPath == "") // Will be only one time (for the first time that user launch the application
            {
                Properties.Settings.Default.localPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SMP2");
                Properties.Settings.Default.Save();
            }
            // The folder is created if it is missing, whether the path was just defaulted or came
            // from the settings.
            if (!Directory.Exists(Properties.Settings.Default.localPath))
            {
                Directory.CreateDirectory(Properties.Settings.Default.localPath);
            }

            // An SMP2 instance set before the form was shown is kept; one is created from the
            // local path only when none exists.
            if (_smp == null)
            {
                _smp = new SMP2(Properties.Settings.Default.localPath);
            }

            // Handlers are attached only after _smp is known to exist; the update trigger's events
            // open the firmware dialogs in automatic mode.
            _automaticUpdate = new FwUpdateTrigger(_smp);
            _automaticUpdate.StartUpdateExpBoard += _automaticUpdate_StartUpdateExpBoard;
            _automaticUpdate.StartUpdateMaiboard += _automaticUpdate_StartUpdateMaiboard;
            
            _smp.comms.OnConnectionStateChanged += my_smp2_ConnectionStateChanged;
            _smp.system.OnDataUpdated += system_OnDataUpdated;
            _smp.system.licenses.OnDataUpdated += licenses_OnDataUpdated;
            _smp.expansion_400k.OnDataUpdated += expansion_OnDataUpdated;
            _smp.config.OnDataUpdated += config_OnDataUpdated;
            _smp.battery.OnDataUpdated += battery_OnDataUpdated;
            _smp.disk.OnDataUpdated += disk_OnDataUpdated;

            _smp.user_data.OnDataUpdated += database_OnDataUpdated;


            // The zero button takes the placeholder's location and is brought to the front to
            // cover it. buttonStartStopMeasurement_Click reads its zero_status before logging
            // starts.
            button_live_zero = new ButtonAutozeroWphDc(_smp);
            button_live_zero.Text = "Zero";
            button_live_zero.Location = buttonWPH_DC_Zero_FAKE.Location;
            button_live_zero.Size = new System.Drawing.Size(85, 20);
            splitContainer3.Panel1.Controls.Add(button_live_zero);
            button_live_zero.BringToFront();


            // The max-hold reset button replaces its placeholder in the same way, but is held only
            // by the panel.
            ButtonResetMaxHold buttonResetMaxHold = new ButtonResetMaxHold(_smp);
            buttonResetMaxHold.Text = "Reset";
            buttonResetMaxHold.Location = buttonLiveReset_FAKE.Location;
            buttonResetMaxHold.Size = new System.Drawing.Size(69, 23);
            splitContainer3.Panel1.Controls.Add(buttonResetMaxHold);
            buttonResetMaxHold.BringToFront();

            deviceLogToolStripMenuItem.SetControlEnabledState(_smp.comms.is_connected);

            // When already connected at startup, system, expansion, license and config info are
            // refreshed before the connected controls are shown.
            if (_smp.comms.is_connected)
            {
                HandleDeviceConnectionStatusChange();
                refreshInfoSystem();
                refreshInfoExpansion();
                refreshInfoLicenses();
                refreshInfoConfig();

                _smp.disk.LoadDiskStats(null); //To calculate percentage of space left
                _smp.config.GetConfigInfo(null); 

                //Here the GUI
                this.CallMethodThatUpdatesControlUI(GUI_SetDeviceConnectedControls);

                // A fiber connection opens the live tab and starts polling; any other connection
                // reloads the measurement list without blocking.
                if (_smp.comms.is_connected_fiber)
                {
                    tabControlMain.SetSelectedTab(tabPageLive);
                    EnableLiveTimer();
                }
                else
                {
                    reloadMeasurementsNonBlocking();
                }
            }

            // Check internet connection 
            if (Network.NetUtils.InternetConnectionCheckPasses())
            {
                // The geocoding page is loaded only when the internet check passes; otherwise both
                // browser controls are hidden.
                webBrowserMeasurementInformation.DocumentText = Properties.Resources.geocoding_drag_full_screen;
                webBrowserMeasurementInformation.ObjectForScripting = this; //To be able to call C# methods from javascript
            }
            else
            {
                webBrowserLive.Hide();
                webBrowserMeasurementInformation.Hide();
            }

            SetSmp2_or_Smp_Texts();

            // The probe controller is created last, after the SMP2 instance and its handlers are
            // in place; the gain combo boxes work through it.
            _tab_probe = new ProbeController(_smp);
        }

        private void _automaticUpdate_StartUpdateMaiboard()
        {
            // Raised by the update trigger; opens the main-board firmware update in automatic
            // mode.
            launchUpdateFirmware(true);
        }

        private void _automaticUpdate_StartUpdateExpBoard()
        {
            // Raised by the update trigger; opens the expansion-board update in automatic mode.
            launchUpdateExpBoardFirmware(true);
        }

        private void buttonLiveFrequencialLog_Click(object sender, EventArgs e)
        {
            useWaitCursor(true);
            // Blocking call that switches the probe to the FREQUENTIAL_SONO data type.
            _smp.probe.SetDataTypeBlocking(Probes.DataType.FREQUENTIAL_SONO);
            useWaitCursor(false);
        }
    }
}
