using System;
using System.ComponentModel;

namespace Smp.ExpBoard
{
    /// <summary>
    /// Replaces the program an expansion board runs, and reports setup, transfer and result.
    /// </summary>
    public abstract class ExpBoardProgramChanger
    {
        public delegate void FirmwareChangedHandler(object sender, FirmwareChangedEventArgs e);

        protected ExpansionBoard _board;
        protected bool _cancel_requested = false;
        protected string _new_bin_path;
        protected int _new_baudrate;
        protected bool _change_in_progress = false;

        /// <summary>Setup phase (updater loaded into RAM) finished.</summary>
        public event Action OnSetupCompleted;
        public event ProgressChangedEventHandler OnSetupProgressReported;
        /// <summary>new_firmware_is_running tells whether the change succeeded.</summary>
        public event FirmwareChangedHandler OnFirmwareChanged;
        public event ProgressChangedEventHandler OnFirmwareDownloadProgressReported;
        /// <summary>is_synchronized false means the transfer failed.</summary>
        public event Disk.FileOpComplete OnFirmwareDownloadCompleted;

        public virtual bool is_working { get { return _change_in_progress; } }

        internal ExpBoardProgramChanger(ExpansionBoard board)
        {
            _board = board;
        }

        /// <summary>Starts replacing the board program; false if nothing started.</summary>
        public abstract bool SetNewProgram(string bin_file_path, int new_baudrate);

        public virtual void CancelFirmwareChange()
        {
            _cancel_requested = true;
            _board.disk.CancelCurrentFileTransfers();
            _change_in_progress = false;
        }

        protected void RaiseSetupProgressReported(ProgressChangedEventArgs e)
        {
            var handler = OnSetupProgressReported;
            if (handler != null) handler(this, e);
        }

        protected void RaiseSetupCompleteReported()
        {
            var handler = OnSetupCompleted;
            if (handler != null) handler();
        }

        protected void RaiseFileDownloadProgressReported(ProgressChangedEventArgs e)
        {
            var handler = OnFirmwareDownloadProgressReported;
            if (handler != null) handler(this, e);
        }

        protected void RaiseFirmwareDownloadCompleted(FileOpCompleteEventArgs e)
        {
            var handler = OnFirmwareDownloadCompleted;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Once the new program runs, moves the board link to _new_baudrate; then reports the result.
        /// </summary>
        protected void SetNewBaudrateAndRaiseFirmwareChangedEvent_Blocking(FirmwareChangedEventArgs e)
        {
            if (e.new_firmware_is_running && !_board.SetCommsBaudrateBlocking(_new_baudrate))
            {
                Utils.DebugUtils.Trace("ExpBoard - could not set the link to " + _new_baudrate + " Bd");
            }
            var handler = OnFirmwareChanged;
            if (handler != null) handler(this, e);
        }
    }
}
