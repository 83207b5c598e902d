/*
 * Runs a dialog that writes a firmware image to the SMP2's 400k expansion board and shows setup
 * and transfer progress. The constructor connects the form to the updater's events. UpdateFirmware
 * starts an attempt, and the updater then reports setup progress, download progress, download
 * completion and a final firmware-changed result. The result handlers set either the updated flag
 * or the error flag and call SetUiAndRetryIfRequired, which refreshes the buttons and, after an
 * error, restarts the same file until the attempt counter reaches MAX_RETRIES. Closing or
 * finalizing the form cancels any update still running.
 */
using GuiControls;
using Smp;
using Smp.ExpBoard;
using Utils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace SMP2_reader
{
    public partial class FormUpdateFirmwareExpBoard : Form
    {
        /// <summary>
        /// Upper bound on attempts over the life of this form. SetUiAndRetryIfRequired retries only
        /// while _counter is below it, so with 3 a file is tried at most three times before the
        /// form gives up.
        /// </summary>
        const int MAX_RETRIES = 3;

        /// <summary>
        /// Set only when the updater reports the new firmware running; SetUiAndRetryIfRequired then
        /// shows the done message.
        /// </summary>
        private bool _firmware_updated = false;
        /// <summary>
        /// Set by a failed download, a failed firmware change or a cancellation. UpdateFirmware
        /// clears it before each attempt so a retry starts clean.
        /// </summary>
        private bool _firmware_update_error = false;
        private Smp.SMP2 _smp = null;
        /// <summary>
        /// Holds the file of the latest attempt so a retry can reuse it. CancelFirmwareUpdate
        /// empties it, which stops further retries.
        /// </summary>
        private string _firmware_path = String.Empty;
        private bool _automatic=false;
        /// <summary>
        /// Counts started attempts. It goes up only when UpdateFirmware actually hands a file to
        /// the updater, and it is reset only in the constructor.
        /// </summary>
        private int _counter = 0;
               
        /// <summary>
        /// True while the expansion board updater is busy. Any exception while reading the updater
        /// is treated as not working, so UI code can call this even when the board objects are
        /// unavailable.
        /// </summary>
        public bool updating_firmware 
        { 
            get
            {
                bool working = false;
                try
                {
                    working = _smp.expansion_400k.updater.is_working;
                }
                catch {
                    // dismiss errors
                    working = false;
                }                
                return working;           
            }             
        }
        
        /// <summary>
        /// With automatic set to true, the Shown handler starts an update from the bundled image
        /// without user input.
        /// </summary>
        public FormUpdateFirmwareExpBoard(SMP2 smp2, bool automatic=false)
        {
            InitializeComponent();
               
            _smp = smp2;

            _counter = 0;
            // set up events
            _smp.expansion_400k.OnDataUpdated += OnExp400kDataUpdated;
            _smp.expansion_400k.updater.OnSetupCompleted += updater_OnSetupComplete;
            _smp.expansion_400k.updater.OnSetupProgressReported += updater_OnSetupProgressReported;
            _smp.expansion_400k.updater.OnFirmwareChanged += new_firmware_OnFirmwareChanged;
            _smp.expansion_400k.updater.OnFirmwareDownloadProgressReported += new_firmware_OnFirmwareDownloadProgressReported;
            _smp.expansion_400k.updater.OnFirmwareDownloadCompleted += new_firmware_OnFirmwareDownloadComplete;
            
            // done automatically if automatic==true
            _automatic = automatic;

            this.Shown += new EventHandler(FormUpdateFirmwareExpBoard_Shown);
            // Removing the handlers on dispose stops the updater from calling back into a disposed
            // form.
            this.Disposed += (s, e) => UnsubscribeEvents();
        }

        private void UnsubscribeEvents()
        {
            _smp.expansion_400k.OnDataUpdated -= OnExp400kDataUpdated;
            ExpBoardProgramChanger updater = _smp.expansion_400k.updater;
            updater.OnSetupCompleted -= updater_OnSetupComplete;
            updater.OnSetupProgressReported -= updater_OnSetupProgressReported;
            updater.OnFirmwareChanged -= new_firmware_OnFirmwareChanged;
            updater.OnFirmwareDownloadProgressReported -= new_firmware_OnFirmwareDownloadProgressReported;
            updater.OnFirmwareDownloadCompleted -= new_firmware_OnFirmwareDownloadComplete;
        }

        ~FormUpdateFirmwareExpBoard()
        {
            PrepareForClose();
        }

        /// <summary>
        /// Checks the file and the connection, then starts one attempt unless the updater is
        /// already busy. Both progress bars are reset to 0% blue before SetNewProgram so the
        /// handlers that follow fill them from scratch.
        /// </summary>
        public void UpdateFirmware(string firmware_path)
        {
            if (!File.Exists(firmware_path))
            {
                DebugUtils.Trace(String.Format("Expansion board: cannot update to file {0}, file not found", firmware_path));
                return;
            }
            if (!_smp.comms.is_connected)
            {
                DebugUtils.Trace(String.Format("Expansion board: cannot update to file {0}, device is not connected",firmware_path));
                return;
            }

            // These two fields are set even when the updater is busy and no new attempt starts.
            _firmware_update_error = false;
            _firmware_path = firmware_path;


            if (!_smp.expansion_400k.updater.is_working)
            {
                GuiUtils.DisableControl(buttonUpdate);

                GuiUtils.SetControlForecolor(progressBarWithColorSetup, Color.Blue);
                GuiUtils.SetProgressBarValue(progressBarWithColorSetup, 0);
                GuiUtils.SetText(labelExpBoardSetUpProgress, "0%");
                  
                GuiUtils.SetControlForecolor(progressBarWithColorTransfer, Color.Blue);
                GuiUtils.SetProgressBarValue(progressBarWithColorTransfer, 0);
                GuiUtils.SetText(labelExpBoardTransferProgress, "0%");

                // Hands the file to the updater at the board's production baud rate. Progress and
                // results arrive later through the subscribed events.
                _smp.expansion_400k.updater.SetNewProgram(firmware_path, ExpansionBoard.DEFAULT_PRODUCTION_BAUDRATE);
                _counter += 1;
                DebugUtils.Trace(String.Format("Expansion board: updating to firmware {0}, retry {1} of {2}", firmware_path, _counter, MAX_RETRIES));
            }
        }

       /// <summary>
       /// A cancel counts as an error so the UI shows the failure, but clearing _firmware_path
       /// afterwards keeps SetUiAndRetryIfRequired from retrying. Exceptions are reported, not
       /// thrown, so closing the form does not fail here.
       /// </summary>
       public void CancelFirmwareUpdate()
	    {
		  try
		  {
			if (_smp.expansion_400k.updater.is_working)
			{
                _smp.expansion_400k.updater.CancelFirmwareChange();
                _firmware_update_error = true;
                DebugUtils.Trace("Expansion board: firmware update cancelled");
			}
		  }
		  catch (Exception e)
		  {
			ExceptionUtils.ReportProblem(e);
		  }

		  _firmware_path = String.Empty;
	    }

        private void FormUpdateFirmwareExpBoard_Shown(object sender, EventArgs e)
        {
            if (_automatic)
            {
                // Automatic mode uses the image shipped in the content folder under the
                // application's startup directory.
                UpdateFirmware(Path.Combine(Application.StartupPath, "content/expboard.bin"));
            }
	       
            // Runs once after the optional start so the buttons and the busy icon match the
            // updater's current state.
            SetUiAndRetryIfRequired();
               
            this.BringToFront();
            this.CenterToParent();
        }

        private void FormUpdateFirmwareExpBoard_FormClosing(object sender, FormClosingEventArgs e)
        {
            PrepareForClose();
        }

        private void OnExp400kDataUpdated(object sender)
        {
            SetUiAndRetryIfRequired();
        }

       /// <summary>
       /// Central UI refresh, called from most events. Close is disabled while the updater is busy;
       /// Update needs both a connection and an idle updater. After an error this method may start
       /// the next attempt itself.
       /// </summary>
       private void SetUiAndRetryIfRequired()
	    {
		  GuiUtils.HideControl(labelUpdateResult);
          GuiUtils.SetControlVisibility(pictureBoxProcessing, updating_firmware);
          GuiUtils.SetControlEnabledState(buttonClose, !updating_firmware);
          GuiUtils.SetControlEnabledState(buttonUpdate, _smp.comms.is_connected && !updating_firmware);

		  if (_firmware_update_error)
		  {
                StringBuilder sb = new StringBuilder(String.Format("Exp.board fw update - Error at retry {0}. ", _counter.ToString()));
                GuiUtils.ShowControl(labelUpdateResult);
                GuiUtils.SetText(labelUpdateResult, Properties.Resources.ErrorUpdatingFirmware);
             
                // Retry trace: the first attempt leaves _counter at 1. An error retries (2), a
                // second error retries (3), and a third error falls through to the give-up branch.
                // An empty path (after a cancel) or a lost connection ends retries without the
                // give-up message.
                if (_counter < MAX_RETRIES && _firmware_path != String.Empty && _smp.comms.is_connected)
                {
                    sb.Append("Retrying again...");
                    UpdateFirmware(_firmware_path);
                }
                else if (_counter >= MAX_RETRIES)
                {
                    sb.Append("All retries failed. Won't retry again.");
                }
                DebugUtils.Trace(sb.ToString());
                
		  }
		  else if (_firmware_updated)
		  {
                // The error branch is checked first, so this runs only when no error is flagged.
                // Update stays disabled after a success.
                GuiUtils.ShowControl(labelUpdateResult);
                GuiUtils.DisableControl(buttonUpdate);
                GuiUtils.SetText(labelUpdateResult, Properties.Resources.Update_done);                
		  }
	    }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            // OpenFileDialog needs a single-threaded apartment, so the dialog runs on its own STA
            // thread instead of inside the click handler.
            Thread t = new Thread(new ThreadStart(OpenSelectFileDialog));
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            

        }

        private void OpenSelectFileDialog()
        {
            // The lock makes the thread from a second click wait until the first dialog closes
            // before it opens another.
            lock (this)
            {
                openFileDialogSelectExpansionBin.InitialDirectory = Path.Combine(Application.StartupPath, "content");
                if (DialogResult.OK == openFileDialogSelectExpansionBin.ShowDialog())
                {
                    UpdateFirmware(openFileDialogSelectExpansionBin.FileName);
                }
            }
        }

        /// <summary>
        /// On success the board runs the new image, so the transfer bar is forced to 100% green and
        /// the SMP2 reboots without waiting. Otherwise both bars turn red, and the error flag
        /// drives the retry logic in the call below.
        /// </summary>
        private void new_firmware_OnFirmwareChanged(object sender, FirmwareChangedEventArgs event_args)
	    {
		  try
		  {
			if (event_args.new_firmware_is_running)
			{
                _firmware_updated = true;
                GuiUtils.SetProgressBarValue(progressBarWithColorTransfer, 100);
                GuiUtils.SetText(labelExpBoardTransferProgress, String.Format("100%")); 
                GuiUtils.SetControlForecolor(progressBarWithColorTransfer, Color.Green);
                DebugUtils.Trace("SmpReader - Exp board updated, rebooting SMP2");
                _smp.system.RebootNonBlocking();
			}
			else
			{
                GuiUtils.SetControlForecolor(progressBarWithColorSetup, Color.Red);
                GuiUtils.SetControlForecolor(progressBarWithColorTransfer, Color.Red);
                _firmware_update_error = true;
			}
		  }
		  catch (Exception e)
		  {
            ExceptionUtils.ReportProblem(e);
		  }
          SetUiAndRetryIfRequired();
	    }

	    /// <summary>
	    /// A download that did not end synchronized turns the setup bar red and flags an error;
	    /// SetUiAndRetryIfRequired then decides whether to retry.
	    /// </summary>
	    private void new_firmware_OnFirmwareDownloadComplete(object sender, FileOpCompleteEventArgs event_args)
	    {
		  if (event_args.is_synchronized)
		  {
                GuiUtils.SetProgressBarValue(progressBarWithColorTransfer, 100);
                GuiUtils.SetText(labelExpBoardTransferProgress, String.Format("100%")); 
                GuiUtils.SetControlForecolor(progressBarWithColorTransfer, Color.Green);
		  }
		  else
		  {
              GuiUtils.SetControlForecolor(progressBarWithColorSetup, Color.Red);
              _firmware_update_error = true;
		  }
          SetUiAndRetryIfRequired();
	    }

        private void new_firmware_OnFirmwareDownloadProgressReported(object sender, ProgressChangedEventArgs e)
	    {
            GuiUtils.SetProgressBarValue(progressBarWithColorTransfer, e.ProgressPercentage);
            GuiUtils.SetText(labelExpBoardTransferProgress, String.Format("{0}%", e.ProgressPercentage));
            GuiUtils.SetControlForecolor(progressBarWithColorTransfer, Color.Blue);     
	    }

	    /// <summary>
	    /// FormClosing and the finalizer both use this, so any running update is cancelled however
	    /// the form goes away.
	    /// </summary>
	    private void PrepareForClose()
	    {
		  // this causes layout events to be suspended.  It is important that this be done to avoid
		  // spontaneous repaints that would occur as controls are being removed from the parent control
		  this.SuspendLayout();
		 
          CancelFirmwareUpdate();
	    }

	    /// <summary>
	    /// Green means the updater is still working after setup and will go on to the transfer;
	    /// light coral means it stopped.
	    /// </summary>
	    private void updater_OnSetupComplete()
	    {
            GuiUtils.SetControlForecolor(progressBarWithColorSetup, _smp.expansion_400k.updater.is_working ? Color.Green : Color.LightCoral);
            GuiUtils.SetProgressBarValue(progressBarWithColorSetup, 100);
            GuiUtils.SetText(labelExpBoardSetUpProgress, "100%");
	    }

	    /// <summary>
	    /// Refreshes the buttons first, then briefly resets the bar to 0% before writing the
	    /// reported percentage, ending blue.
	    /// </summary>
	    private void updater_OnSetupProgressReported(object sender, ProgressChangedEventArgs e)
	    {
            SetUiAndRetryIfRequired();
            GuiUtils.SetControlForecolor(progressBarWithColorSetup, Color.Blue);
            GuiUtils.SetProgressBarValue(progressBarWithColorSetup, 0);
            GuiUtils.SetText(labelExpBoardSetUpProgress, "0%");
		                    
            GuiUtils.SetProgressBarValue(progressBarWithColorSetup, e.ProgressPercentage);              
            GuiUtils.SetText(labelExpBoardSetUpProgress, String.Format("{0}%", e.ProgressPercentage));
            GuiUtils.SetControlForecolor(progressBarWithColorSetup, Color.Blue);            
	    }
    }
}
