/*
 * Replaces the Exp400k firmware in two stages. First the in-RAM runner downloads the updater image
 * stored beside the entry assembly and starts it at UPDATER_BAUDRATE, and its progress is passed
 * on as setup progress, held at 99 until the runner reports the firmware changed. Then a
 * foreground thread writes the new binary into flash through the inherited
 * SendNewBinaryToFirmwareUpdater, passes burn progress on as file download progress, and raises
 * the firmware-changed event with the result. _change_in_progress spans both stages and, together
 * with the runner's own state, blocks new requests.
 */
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;

using FileSystem;
using Smp;
using Utils;

namespace Smp.ExpBoard.Exp400k
{
    public class ExpBoard400kUpdater : ExpBoardUpdater
    {
        protected const string UPDATER_FILENAME = "UPDX400K.bin";
        protected const string UPDATER_FOLDER = @"ExpBoard\Exp400k";
        protected const int BINARY_WRITE_ADDRESS = 0x14000000;
        protected const int MAX_BYTES_PER_FRAME = 4096;   // as of Bootloader100k_v0.0.233, 65536 is not possible because frame length is sent inside a 2-bytes format
        /// <summary>
        /// Size of the block held back from the start of the binary and written last; only binaries
        /// longer than this are handled that way.
        /// </summary>
        protected const int SECTOR_SIZE_BYTES = 0x10000;
        /// <summary>
        /// Applies to each single transaction attempt, and a transaction can take up to 10 attempts
        /// with pauses, so one frame may take much longer than this.
        /// </summary>
        protected const int TIMEOUT_PER_FRAME_MSEC = 6000;
        /// <summary>
        /// When true, each written frame is read back and compared, which doubles the transactions
        /// per frame.
        /// </summary>
        protected const bool VERIFY_WRITINGS = false;
        
        public const int UPDATER_BAUDRATE = 4000000;
        private ExpBoard400kProgramInRamRunner _in_ram_runner;

        private long _updater_size_bytes;
        private long _new_bin_size_bytes;

        /// <summary>
        /// True from a successful SetNewProgram until flashing ends or is cancelled, and also
        /// whenever the runner itself is busy.
        /// </summary>
        public override bool is_working { get { return _change_in_progress || this._in_ram_runner.is_working; } }


        internal ExpBoard400kUpdater(ExpansionBoard board)
            : base(board)
		{
            // The runner's events drive the whole sequence, and its firmware-changed event is what
            // starts the flashing stage.
            this._in_ram_runner = new ExpBoard400kProgramInRamRunner(_board);
            this._in_ram_runner.OnFirmwareDownloadProgressReported += new ProgressChangedEventHandler(_in_ram_runner_OnFileDownloadProgressReported);
            this._in_ram_runner.OnFirmwareDownloadCompleted += new Disk.FileOpComplete(_in_ram_runner_OnFileDownloadCompleted);
            this._in_ram_runner.OnFirmwareChanged += new ExpBoardProgramChanger.FirmwareChangedHandler(_in_ram_runner_OnFirmwareChanged);

        }

        /// <summary>
        /// Replaces the main binary file for Exp400k.
        /// First the program is copied to RAM and executed there, while the in-flash-memory program in the
        /// expansion board is modified. After the in-flash-memory programm is completely overwritten,
        /// the device is restarted and the new program is executed.
        /// </summary>
        /// <param name="bin_file_path"></param>
        /// <param name="new_baudrate"></param>
        /// <returns></returns>
        public override bool SetNewProgram(string bin_file_path, int new_baudrate)
		{
            string updater_path;
            bool good = false;

            if (!this.is_working)
            {
                this._cancel_requested = false;
                this._new_bin_path = bin_file_path;
                this._new_baudrate = new_baudrate;

                // The updater image is looked for in ExpBoard\Exp400k under the entry assembly's
                // folder; if it or the new binary is missing, nothing starts and false is
                // returned.
                updater_path = Path.Combine(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), UPDATER_FOLDER), UPDATER_FILENAME);
                if ((File.Exists(updater_path)) && (File.Exists(bin_file_path)))
                {
                    _change_in_progress = true;

                    this._updater_size_bytes = FileUtils.FileSize(updater_path);
                    this._new_bin_size_bytes = FileUtils.FileSize(this._new_bin_path);

                    // Only the updater image goes to the RAM runner; the new binary's path waits
                    // in _new_bin_path until the runner reports the updater running. A failed
                    // start clears the busy flag so the call can be tried again.
                    good = this._in_ram_runner.SetNewProgram(updater_path, UPDATER_BAUDRATE);
                    if (!good)
                    {
                        _change_in_progress = false;
                    }
                }
            }
            return good;
		}

        public override void CancelFirmwareChange()
        {
            if (this.is_working)
            {
                this._cancel_requested = true;
                // Stops an in-RAM download still under way; a flashing loop already running sees
                // _cancel_requested before its next frame and stops without writing the safety
                // bytes.
                this._board.disk.CancelCurrentFileTransfers();
                if (_in_ram_runner != null)
                {
                    _in_ram_runner.CancelFirmwareChange();
                }
                _change_in_progress = false;
            }
        }


        private void SendNewFirmwareToExpBoardUpdater(FirmwareChangedEventArgs event_args)
        {
            bool success = false;
            // Flashing is skipped when the updater did not start, so the final event then carries
            // false.
            if (event_args.new_firmware_is_running)
            {
                success = SendNewBinaryToFirmwareUpdater(BINARY_WRITE_ADDRESS, SECTOR_SIZE_BYTES, MAX_BYTES_PER_FRAME, TIMEOUT_PER_FRAME_MSEC, _updater_OnFileBurnProgressReported, VERIFY_WRITINGS);
            }
            // Cleared before the event is raised, so is_working no longer counts this change when
            // the event's handlers run.
            _change_in_progress = false;
            this.SetNewBaudrateAndRaiseFirmwareChangedEvent_Blocking(new FirmwareChangedEventArgs(success));
        }

        private void _in_ram_runner_OnFileDownloadProgressReported(object sender, ProgressChangedEventArgs e)
        {
            // A report of 100 is held back here, so setup reaches 100 only once the updater is
            // confirmed running.
            if (e.ProgressPercentage <= 99)
            {
                this.RaiseSetupProgressReported(e);
            }
        }

        private void _in_ram_runner_OnFileDownloadCompleted(object sender, FileOpCompleteEventArgs event_args)
        {
            this.RaiseSetupProgressReported(new ProgressChangedEventArgs(99, this));
        }

        private void _in_ram_runner_OnFirmwareChanged(object sender, FirmwareChangedEventArgs event_args)
        {
            // Setup is reported complete before flashing starts; flashing then runs on a new
            // foreground thread, so this handler returns at once and the process stays alive until
            // flashing ends.
            this.RaiseSetupProgressReported(new ProgressChangedEventArgs(100, this));
            this.RaiseSetupCompleteReported();

            (new Thread(delegate() {SendNewFirmwareToExpBoardUpdater(event_args); }) { IsBackground = false }).Start();
        }

        private void _updater_OnFileBurnProgressReported(object sender, ProgressChangedEventArgs e)
        {
            RaiseFileDownloadProgressReported(e);
        }
    }
}
