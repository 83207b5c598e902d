/*
 * Runs a main-board firmware update for the connected SMP2 device and shows its progress on a
 * dialog. A file is chosen by the user or, in automatic mode, taken from a fixed path once the
 * form is shown. The upload runs through the SMP2 object and its progress reports fill the bar.
 * When burning starts, a one-second timer takes over the bar and aborts after a grace period.
 * Connection and license events call VerifyUpdateStatus, which ends the dialog with Abort or OK.
 * The flags _update_in_progress and _firmware_file_is_uploaded decide whether a disconnect means
 * failure or just waiting.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Timers;
using FileSystem;
using Firmware;
using static ProbeSpecs.Probes;
using Smp;
using Utils;
using SMP2_reader.Properties;

using T = System.Timers;

namespace SMP2_reader {

    public class FormUpdateFirmwareMainBoard : Form {
        
        #region ATTRIBUTES defines
        /// <summary>
        /// Timer period; updateTimer_Elapsed counts each tick as one second of burn time.
        /// </summary>
        protected const int UPDATE_TIMER_INTERVAL_MSEC = 1000;
        /// <summary>
        /// Divisors that turn the firmware file size into expected update seconds, picked in
        /// updateFirmware from the device firmware version.
        /// </summary>
        protected const int FACTOR_FILESIZE_VS_TIME_v000 = 19800;
        protected const int FACTOR_FILESIZE_VS_TIME_v180 = 21792;
        protected const int FACTOR_FILESIZE_VS_TIME_v210 = 33000;
        #endregion

        #region constructor
        /// <summary>
        /// Events are subscribed here, but the timer stays disabled until the burn-started event,
        /// so no timeout runs during upload.
        /// </summary>
        public FormUpdateFirmwareMainBoard(SMP2 smp2, bool automatic = false) {
            InitializeComponent();
            _smp2 = smp2;
            _smp2.comms.OnConnectionStateChanged += _smp2_OnConnectionStateChanged;
            _smp2.system.licenses.OnDataUpdated += licenses_OnDataUpdated;
            // The bar starts from the default estimate of 100; updateFirmware replaces it with the
            // file-based one.
            progressBarFirmwareUpdate.Maximum = _expected_update_time_s;
            _update_timer = new System.Timers.Timer();
            _update_timer.Enabled = false;
            _update_timer.Interval = UPDATE_TIMER_INTERVAL_MSEC;
            _update_timer.AutoReset = true;
            // With no SynchronizingObject set, Elapsed fires on a thread-pool thread, so the
            // handler changes controls only through GuiUtils helpers.
            _update_timer.Elapsed += updateTimer_Elapsed;
            _is_automatic_update = automatic;
        }
        #endregion

        #region destructor
        /// <summary>
        /// Cancels any running transfer if the form is finalized without a normal close.
        /// </summary>
        ~FormUpdateFirmwareMainBoard() {
            PrepareForClose();
        }
        #endregion

        #region Member functions

        /// <summary>
        /// Validates the file, estimates the duration, starts the upload and locks the buttons
        /// until VerifyUpdateStatus or the timeout unblocks them.
        /// </summary>
        private void updateFirmware(string filename) {
            _firmware_file_is_uploaded = false;

            if (!File.Exists(filename)) {
                MessageBox.Show(new Form { TopMost = true }, Resources.File_does_not_seem_to_exist, Resources.Error, MessageBoxButtons.OK);
                return;
            }
            // Enforces an 8.3 name: at most 8 characters before the extension and 12 in total,
            // e.g. "SMP2.HEX" passes.
            if (Path.GetFileNameWithoutExtension(filename).Length > 8 || Path.GetFileName(filename).Length > 12) {
                MessageBox.Show(new Form { TopMost = true }, Resources.File_name_is_not_correct, Resources.Error, MessageBoxButtons.OK);
                return;
            }
            
            _process_step_init_time = DateTime.Now;

            // Newer device firmware gets a larger divisor and so a shorter estimate: 0.21.0 and
            // up, 0.18.0 and up, then everything older.
            if (_smp2.system.fw_version >= new FwVersionNumber(0, 21, 0, ' ')) {
                _factorFileSizeVsTime = FACTOR_FILESIZE_VS_TIME_v210;
            } else if (_smp2.system.fw_version >= new FwVersionNumber(0, 18, 0, ' ')) {
                _factorFileSizeVsTime = FACTOR_FILESIZE_VS_TIME_v180;
            } else {
                _factorFileSizeVsTime = FACTOR_FILESIZE_VS_TIME_v000;
            }
            // Example: a 660000-byte file on 0.21.0 gives 660000 / 33000 = 20 s. Any file smaller
            // than the divisor gives 0 and is rejected as missing.
            _expected_update_time_s = (int)(FileUtils.FileSize(filename) / _factorFileSizeVsTime);
            if (_expected_update_time_s == 0) {
                MessageBox.Show(new Form { TopMost = true }, Resources.File_does_not_seem_to_exist, Resources.Error, MessageBoxButtons.OK);
                return;
            }

            progressBarFirmwareUpdate.Maximum = _expected_update_time_s;
            // Transfer progress arrives through OnFileDownloadProgressReported; burn start then
            // switches to timer-based progress.
            _smp2.UpdateFirmware(filename, OnFileDownloadProgressReported, null);
            _smp2.OnFirmwareBurnStarted += _smp2_OnFirmwareBurnStarted;
            
            _update_in_progress = true;
            GuiUtils.SetText(labelInformation, String.Format(Resources.Uploading_firmware, Settings.Default.SMP2));

            GUI_blockControls();
        }


        /// <summary>
        /// Marks the switch from upload to burning: it restarts the step clock, resets the bar and
        /// tick count and starts the timeout timer. It also sets the uploaded flag, so a later
        /// disconnect is no longer treated as an abort.
        /// </summary>
        void _smp2_OnFirmwareBurnStarted() {
            TimeSpan time_up = (DateTime.Now - _process_step_init_time);
            DebugUtils.Trace("Main board firmware update - Upload done: " + time_up.Minutes.ToString() + ":" + time_up.Seconds.ToString());
            _process_step_init_time = DateTime.Now;
            GuiUtils.SetText(labelInformation, Resources.Verifying_firmware);
            GuiUtils.SetProgressBarValue(progressBarFirmwareUpdate, 0);
            _update_timer_tick_count = 0;
            _firmware_file_is_uploaded = true;
            _update_timer.Enabled = true;
        }


        /// <summary>
        /// The picker opens in the "content" folder under the startup path and lists only .hex
        /// files.
        /// </summary>
        private void buttonFirmwareUpdate_Click(object sender, EventArgs e) {
            openFileDialogUpdateFirmware.InitialDirectory = Path.Combine(Application.StartupPath, "content");
            openFileDialogUpdateFirmware.Filter = "Firmware (*.hex)|*.hex";
            if (openFileDialogUpdateFirmware.ShowDialog() == DialogResult.OK) {
                updateFirmware(openFileDialogUpdateFirmware.FileName);
            }
        }


        private void OnFileDownloadProgressReported(object sender, System.ComponentModel.ProgressChangedEventArgs event_args) {
            // Maps percent onto the bar's seconds scale with integer math: 50% of a 20 s estimate
            // gives 50 * 20 / 100 = 10.
            decimal actual_value_progress_bar = event_args.ProgressPercentage * this._expected_update_time_s / 100;
            GuiUtils.SetProgressBarValue(progressBarFirmwareUpdate, (int) actual_value_progress_bar);
            GuiUtils.SetText(labelInformation, String.Format(String.Format(Resources.Uploading_firmware, Settings.Default.SMP2) + " - {0}%", event_args.ProgressPercentage));
        }


        private void updateTimer_Elapsed(object sender, ElapsedEventArgs e) {
            _update_timer_tick_count++;
            // With a 1000 ms interval the multiply and divide cancel, so elapsed_s equals the tick
            // count in seconds.
            int elapsed_s = (_update_timer_tick_count * FormUpdateFirmwareMainBoard.UPDATE_TIMER_INTERVAL_MSEC/ FormUpdateFirmwareMainBoard.UPDATE_TIMER_INTERVAL_MSEC);
            GuiUtils.SetProgressBarValue(progressBarFirmwareUpdate, elapsed_s);

            // After half the estimate the label changes from verifying to writing.
            if (elapsed_s > _expected_update_time_s / 2) {
                GuiUtils.SetText(labelInformation, String.Format(Resources.Writing_firmware, Settings.Default.SMP2));
            }

            // Allows 80 s beyond the estimate before giving up; with a 20 s estimate the abort
            // happens on tick 101.
            if (elapsed_s > _expected_update_time_s + 80) {
                // The flag check keeps this path and VerifyUpdateStatus from both closing the
                // form.
                if (_update_in_progress) {
                    _update_in_progress = false;
                    _update_timer.Enabled = false;

                    DialogResult = DialogResult.Abort;
                    MessageBox.Show(new Form { TopMost = true }, String.Format(Resources.Connection_with_SMP2_lost_dot_Update_may_be_incomplete, Settings.Default.SMP2));
                    GUI_UnblockControls();
                    GuiUtils.CloseForm(this);
                }
            }
        }

        protected void GUI_UnblockControls() {
            GuiUtils.EnableControl(buttonFirmwareUpdate);
            GuiUtils.EnableControl(buttonFirmwareUpdateExit);
            Application.UseWaitCursor = false;
        }


        /// <summary>
        /// Disables the update and exit buttons and sets the wait cursor for the whole application.
        /// </summary>
        protected void GUI_blockControls() {
            GuiUtils.DisableControl(buttonFirmwareUpdate);
            GuiUtils.DisableControl(buttonFirmwareUpdateExit);
            Application.UseWaitCursor = true;            
        }

        #endregion



        protected void _smp2_OnConnectionStateChanged(object sender, ConnectionEventArgs event_args) {
            VerifyUpdateStatus();
        }

        private void licenses_OnDataUpdated(object obj) {
            VerifyUpdateStatus();
        }

        /// <summary>
        /// Decides the outcome on each connection or license event, holding the form's lock so two
        /// events cannot finish the update together.
        /// </summary>
        private void VerifyUpdateStatus() {
            lock (this) {
                if (!_update_in_progress) {
                    return;
                }
                // A disconnect before burning began means the upload failed, so the dialog ends
                // with Abort.
                if (!_smp2.comms.is_connected && !_firmware_file_is_uploaded) {
                    _update_in_progress = false;
                    DialogResult = DialogResult.Abort;
                    _update_timer.Enabled = false;
                    MessageBox.Show(new Form { TopMost = true }, String.Format(Resources.Connection_with_SMP2_lost_dot_Update_aborted, Settings.Default.SMP2));
                    GUI_UnblockControls();
                    GuiUtils.CloseForm(this);
                    return;
                }
                // After reconnecting, missing or empty license info is requested first. Its
                // arrival raises licenses_OnDataUpdated, which calls this method again.
                if (_smp2.comms.is_connected) {
                    if (!_smp2.system.licenses.info_is_valid || _smp2.system.licenses.probe_license_type == ProbeLicenseType.PROBE_LICENSE_TYPE_NONE) {
                        _smp2.system.licenses.GetLicensesInfo();
                        return;
                    }
                }
                // Connected with valid license info counts as success. A disconnect after upload
                // falls through untouched, leaving it to reconnection or the timer timeout.
                if (_smp2.comms.is_connected) {
                    DebugUtils.Trace("Write time in seconds: " + (DateTime.Now - _process_step_init_time).Minutes.ToString() + ":" +  (DateTime.Now - _process_step_init_time).Seconds.ToString());
                    DebugUtils.Trace("Time Tick: " + _update_timer_tick_count.ToString() + "  updatetimeestimated:" + _expected_update_time_s.ToString());
                    _update_in_progress = false;
                    DialogResult = DialogResult.OK;
                    _update_timer.Enabled = false;
                    // Automatic updates show the completion message only for PRO licenses; manual
                    // updates always show it.
                    if (!this._is_automatic_update || this._smp2.system.licenses.probe_license_type == ProbeLicenseType.PROBE_LICENSE_TYPE_PRO) {
                        MessageBox.Show(new Form { TopMost = true }, Resources.Update_done);
                    }
                    GUI_UnblockControls();
                    GuiUtils.CloseForm(this);
                }
            }
        }

        private void buttonFirmwareUpdateExit_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.OK;
            GuiUtils.CloseForm(this);
        }


        /// <summary>
        /// Automatic mode starts only once the form is shown, using the fixed content/SMP2.HEX
        /// file.
        /// </summary>
        private void Firmware_Update_Shown(object sender, EventArgs e) {
            this.BringToFront();

            if (_is_automatic_update) {
                updateFirmware(Application.StartupPath + @"/content/SMP2.HEX");
            }
        }

        #region Class Atributes
        protected SMP2 _smp2;
        /// <summary>
        /// Set only once burning has started; VerifyUpdateStatus uses it to tell a failed upload
        /// from a device that is still busy.
        /// </summary>
        protected bool _firmware_file_is_uploaded;
        /// <summary>
        /// Estimated update duration in seconds, also used as the progress bar maximum; 100 until a
        /// file has been measured.
        /// </summary>
        protected int _expected_update_time_s = 100;
        protected int _factorFileSizeVsTime = FACTOR_FILESIZE_VS_TIME_v000;
        protected DateTime _process_step_init_time;
        protected bool _update_in_progress;
        protected bool _update_ok;
        protected int _update_timer_tick_count;
        protected System.Timers.Timer _update_timer;
        protected bool _is_automatic_update;

        private IContainer components;
        private Button buttonFirmwareUpdateExit;
        private ProgressBar progressBarFirmwareUpdate;
        private Button buttonFirmwareUpdate;
        private OpenFileDialog openFileDialogUpdateFirmware;
        private Label labelInformation;
        #endregion

        private void FormUpdateFirmwareMainBoard_FormClosing(object sender, FormClosingEventArgs e) {
            PrepareForClose();
        }

        /// <summary>
        /// Called from both FormClosing and the finalizer.
        /// </summary>
        private void PrepareForClose() {
            SuspendLayout();
            CancelFirmwareUpdate();
        }

        /// <summary>
        /// Cancels only while the SMP2 object reports an update running; exceptions are reported
        /// rather than thrown, so closing continues.
        /// </summary>
        public void CancelFirmwareUpdate() {
            try {
                if (_smp2.firmware_update_running) {
                    _smp2.disk.CancelCurrentFileTransfers();
                    DebugUtils.Trace("Main board: firmware update cancelled");
                }
            } catch (Exception ex) {
                ExceptionUtils.ReportProblem(ex);
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormUpdateFirmwareMainBoard));
            buttonFirmwareUpdateExit = new Button();
            progressBarFirmwareUpdate = new ProgressBar();
            buttonFirmwareUpdate = new Button();
            openFileDialogUpdateFirmware = new OpenFileDialog();
            labelInformation = new Label();
            SuspendLayout();
            // 
            // buttonFirmwareUpdateExit
            // 
            resources.ApplyResources(buttonFirmwareUpdateExit, "buttonFirmwareUpdateExit");
            buttonFirmwareUpdateExit.Name = "buttonFirmwareUpdateExit";
            buttonFirmwareUpdateExit.UseVisualStyleBackColor = true;
            buttonFirmwareUpdateExit.Click += buttonFirmwareUpdateExit_Click;
            // 
            // progressBarFirmwareUpdate
            // 
            resources.ApplyResources(progressBarFirmwareUpdate, "progressBarFirmwareUpdate");
            progressBarFirmwareUpdate.Name = "progressBarFirmwareUpdate";
            // 
            // buttonFirmwareUpdate
            // 
            resources.ApplyResources(buttonFirmwareUpdate, "buttonFirmwareUpdate");
            buttonFirmwareUpdate.Name = "buttonFirmwareUpdate";
            buttonFirmwareUpdate.UseVisualStyleBackColor = true;
            buttonFirmwareUpdate.Click += buttonFirmwareUpdate_Click;
            // 
            // openFileDialogUpdateFirmware
            // 
            openFileDialogUpdateFirmware.FileName = "openFileDialogUpdateFirmware";
            // 
            // labelInformation
            // 
            resources.ApplyResources(labelInformation, "labelInformation");
            labelInformation.Name = "labelInformation";
            // 
            // FormUpdateFirmwareMainBoard
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(labelInformation);
            Controls.Add(buttonFirmwareUpdate);
            Controls.Add(progressBarFirmwareUpdate);
            Controls.Add(buttonFirmwareUpdateExit);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormUpdateFirmwareMainBoard";
            FormClosing += FormUpdateFirmwareMainBoard_FormClosing;
            Shown += Firmware_Update_Shown;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
