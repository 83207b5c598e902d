using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Smp2Commands;
using Utils;

namespace Smp.ExpBoard.Exp400k
{
    /// <summary>
    /// Loads a program (the updater) into the Exp400k board's RAM and starts it there: the binary
    /// goes to the device disk, then EXP400K_RUN_FIRMWARE starts it at the given baud rate.
    /// </summary>
    public class ExpBoard400kProgramInRamRunner : ExpBoardProgramChanger
    {
        private const int RUN_FIRMWARE_TIMEOUT_MSEC = 10000;

        internal ExpBoard400kProgramInRamRunner(ExpansionBoard board)
            : base(board)
        {
        }

        public override bool SetNewProgram(string bin_path, int baudrate)
        {
            if (is_working)
            {
                return false;
            }
            _cancel_requested = false;
            _new_bin_path = bin_path;
            _new_baudrate = baudrate;
            var callbacks = new List<Disk.FileOpComplete>();
            callbacks.Add(OnProgramUploaded);
            _change_in_progress = _board.disk.PutFile(bin_path, Path.GetFileName(bin_path), callbacks, OnUploadProgress);
            return _change_in_progress;
        }

        private void OnUploadProgress(object sender, ProgressChangedEventArgs e)
        {
            RaiseFileDownloadProgressReported(e);
        }

        private void OnProgramUploaded(object sender, FileOpCompleteEventArgs event_args)
        {
            bool running = false;
            RaiseFirmwareDownloadCompleted(event_args);
            if (event_args.is_synchronized && !_cancel_requested)
            {
                running = new DeviceOperation(new CommandExp400kRunFirmware(event_args.data_file.remote_path, _new_baudrate, RUN_FIRMWARE_TIMEOUT_MSEC),
                                              _board.comms).RunBlocking().is_success;
                DebugUtils.Trace("Exp400k - program in RAM " + (running ? "running" : "failed to start"));
            }
            _change_in_progress = false;
            SetNewBaudrateAndRaiseFirmwareChangedEvent_Blocking(new FirmwareChangedEventArgs(running));
        }
    }
}
