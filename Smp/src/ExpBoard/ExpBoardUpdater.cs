/*
 * Base for expansion board updaters that talk to an updater program running on the board. Each
 * command is turned into hex text by ExpBoardUpdaterCmd and sent over the board's comms link as a
 * blocking device operation. The answer is parsed by ExpBoardUpdaterReply, and
 * UpdaterMakeTransactionBlocking adds retries plus checksum and reply-type checks.
 * SendNewBinaryToFirmwareUpdater runs a full flash: it pings the updater, zeroes the program
 * start, sends the rest frame by frame, then writes the held-back first sector, with
 * WriteBytesInFlash turning each block into write commands. The binary path and cancel flag are
 * inherited fields the subclass sets before flashing.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using FileSystem;
using Smp;
using Smp2Commands;
using Utils;

namespace Smp.ExpBoard
{
    /// <summary>
    /// Provides functionality to update the firmware of an expansion board
    /// </summary>
	public abstract class ExpBoardUpdater : ExpBoardProgramChanger
	{
        internal ExpBoardUpdater(ExpansionBoard board) : base(board)
        { }

        /// <summary>
        /// Sends an updater command and waits until a successfull reply is received
        /// </summary>
        /// <param name="cmd">Updater command to send</param>
        /// <param name="expected_reply_type">If we know beforehand wich type of response we expect, we can pass it here</param>
        /// <param name="reply"></param>
        /// <returns></returns>
        internal bool UpdaterMakeTransactionBlocking(int timeout_msec, ExpBoardUpdaterCmd cmd, out ExpBoardUpdaterReply reply, Type expected_reply_type = null)
        {
            DeviceOperation op;
            DeviceOperationEventArgs op_result;
            bool success = false;
            // Allows up to 10 attempts, and the loop stops as soon as the comms link reports it is
            // disconnected, so a dropped link returns false straight away.
            int retries = 10;
            reply = null;

            while (_board.comms.is_connected && (!success) && (retries > 0))
            {
                // The same command text is sent again on every attempt, so a write that reached
                // the board but whose reply was lost is simply repeated.
                op = new DeviceOperation(new CommandExpBoardSendData(cmd.ToString(), timeout_msec), _board.comms);
                op_result = op.RunBlocking();
                if (op_result.is_success)
                {
                    /* check output of run */
                    if (!ExpBoardUpdaterReply.FromHexString(((ReplyExpBoardSendData)op_result.answer).hex_response, out reply))
                    {
                        DebugUtils.Trace("EXP400 Updater: Could not parse exp board reply from hex data");
                    }
                    else
                    {
                        // A reply that parses but fails its checksum counts as a failed attempt
                        // and is retried.
                        if (reply.crc_is_valid)
                        {
                            success = true;
                        }
                        else
                        {
                            DebugUtils.Trace("EXP400 Updater: received wrong CRC");
                        }

                        if (expected_reply_type != null)
                        {
                            // With an expected type, a well-formed reply of any other type fails
                            // the attempt, so an error reply also causes retries; after the last
                            // one, reply still holds it for the caller to inspect.
                            success = success && (expected_reply_type.FullName == reply.GetType().FullName);
                            if (reply.GetType().FullName == typeof(ExpBoardUpdaterReplyError).FullName)
                            {
                                DebugUtils.Trace("EXP400K Updater Error: " + ((ExpBoardUpdaterReplyError)reply).msg);
                            }
                            else if (expected_reply_type.FullName != reply.GetType().FullName)
                            {
                                DebugUtils.Trace("EXP400K Updater Error: Unexpected reply");
                            }
                        }
                    }
                }
                else
                {
                    if ((op_result.answer != null) && op_result.answer.is_error_reply)
                    {
                        DebugUtils.Trace("EXP400 Updater: Got error reply"+op_result.answer.ToString());
                    }
                    else
                    {
                        DebugUtils.Trace("EXP400 Updater: Transaction error");
                    }
                }

                // The 250 ms pause is skipped after the final attempt, so failure is returned
                // without delay.
                if (!success && (retries - 1) > 0)
                {
                    DebugUtils.Trace("EXP400K Updater: Error during write transaction. Retries left: "+(retries - 1).ToString());
                    Waiter.BlockingWait(250);
                }

                retries--;
            }
            if (!_board.comms.is_connected)
            {
                DebugUtils.Trace("EXP400K Updater: device disconnected");
            }
            return success;
        }

        /// <summary>
        /// Programs the expansion board with a new firmware, through the updater application running on it. Procedure:
        /// 1 - Check if the updater application is alive (ping)
        /// 2 - Overwrite the first bytes of the program in flash, so that an interrupted update does not leave a valid program
        /// 3 - Transfer the rest of the binary, frame by frame
        /// 4 - Write the first bytes (safety bytes) of the new binary at the end
        /// </summary>
        /// <param name="start_address"></param>
        /// <param name="sector_size"></param>
        /// <param name="max_bytes_per_frame"></param>
        /// <param name="timeout_per_frame_ms"></param>
        /// <param name="report_progress"></param>
        /// <param name="read_and_compare"></param>
        protected bool SendNewBinaryToFirmwareUpdater(int start_address, int sector_size, int max_bytes_per_frame, int timeout_per_frame_ms, ProgressChangedEventHandler report_progress = null, bool read_and_compare = false)
        {
            int items_read, file_length;
            byte[] bytes;
            bool error = false;
            bool success = false;
            // Offset from start_address of the next byte to write; the reader has already used up
            // the same number of bytes, so it also equals the file position.
            int current_address = 0;
            // Stays empty for binaries no larger than sector_size; these are written straight
            // through from offset 0 and need no final step.
            byte[] safety_bytes = { };

            try
            {
                if (!File.Exists(this._new_bin_path))
                {
                    DebugUtils.Trace("ExpBoard Updater ERROR - new binary file does not exist "+this._new_bin_path);
                }
                else
                {
                    /* Wait for bootloader GUI to set up */
                    DebugUtils.Trace("ExpBoard Updater: waiting for bootloader to init hw");
                    Waiter.BlockingWait(500);

                    /* Check the exp board has the update application (PING/PONG) */
                    DebugUtils.Trace("ExpBoard Updater: testing bootloader, sending PING.");
                    // 1500 ms is the timeout for each attempt, so an updater that never answers
                    // still costs up to 10 attempts with pauses before this fails.
                    if (!UpdaterAnswersPing(1500))
                    {
                        DebugUtils.Trace("ExpBoard Updater ERROR: bootloader failed to answer PING.");
                    }
                    else
                    {
                        DebugUtils.Trace("ExpBoard Updater: PING answered. Updater program is alive.");

                        // Opening the file waits up to 4 seconds for access, and any exception
                        // from here on is caught below and turns into a false result.
                        using (BinaryReader firmware_file = new BinaryReader(FileUtils.WaitAndOpenFile(this._new_bin_path, FileAccess.Read, FileShare.Read, new TimeSpan(0, 0, 0, 4))))
                        {
                            DebugUtils.Trace("ExpBoard Updater: new binary opened: " + Path.GetFileName(this._new_bin_path));

                            file_length = (int)firmware_file.BaseStream.Length;
                            error = false;

                            /* Read safety bytes and put 0x00 into the first _max_bytes_per_frame*/
                            if (file_length > sector_size)
                            {
                                // Example with sector_size 65536 and a 200000-byte file: the first
                                // 65536 bytes go into safety_bytes and the reader is left at
                                // 65536.
                                safety_bytes = new byte[sector_size];
                                items_read = firmware_file.Read(safety_bytes, 0, safety_bytes.Length);
                                safety_bytes = safety_bytes.Take(items_read).ToArray();

                                /* Disable program */
                                DebugUtils.Trace("ExpBoard Updater: disabling current program of the exp.board");
                                // Only max_bytes_per_frame zero bytes are written at
                                // start_address, which is 4096 of the 65536 held back in the
                                // example.
                                bytes = new byte[max_bytes_per_frame];
                                for (int i = 0; i < bytes.Length; i++)
                                {
                                    bytes[i] = (byte)0;
                                }

                                if (WriteBytesInFlash(start_address, bytes, max_bytes_per_frame, timeout_per_frame_ms, read_and_compare))
                                {
                                    // Writing resumes right after the held-back sector, which is
                                    // where the reader stopped.
                                    current_address = safety_bytes.Length;
                                    DebugUtils.Trace("ExpBoard Updater: written invalid (safety) bytes @ 0x" + start_address.ToString("X8") + ", will put valid ones after the rest of the program is flashed");
                                }
                                else
                                {
                                    DebugUtils.Trace("ExpBoard Updater: ERROR, failed to write invalid (safety) bytes @ 0x" + start_address.ToString("X8") + ". The uC may identify the contents of flash as a valid program even if the flashing is interrupted. Aborting.");
                                    error = true;
                                }
                            }
                            else
                            {
                                current_address = 0;
                            }

                            /* Program new binary, skipping the safety bytes that we will flash later */
                            DebugUtils.Trace("ExpBoard Updater: flashing of the program starts");
                            // Cancellation is only checked between frames. Each pass reads up to
                            // max_bytes_per_frame bytes, and a short last read is padded to a
                            // multiple of 4 by WriteBytesInFlash.
                            while (!_cancel_requested && (!error) && (current_address < file_length))
                            {
                                bytes = new byte[max_bytes_per_frame];
                                items_read = firmware_file.Read(bytes, 0, bytes.Length);
                                bytes = bytes.Take(items_read).ToArray();

                                // A read of zero bytes before file_length is reached is treated
                                // like a write error.
                                if ((items_read > 0) && (WriteBytesInFlash(start_address + current_address, bytes, max_bytes_per_frame, timeout_per_frame_ms, read_and_compare)))
                                {
                                    current_address += items_read;
                                    if (report_progress != null)
                                    {
                                        // Progress measures only the sent part against the whole
                                        // file. For example, (65536+4096-65536)/200000 gives 2
                                        // after the first frame and the loop ends at 67; 100 is
                                        // sent only after the safety bytes are written.
                                        double percentage = 100.0 * (double)(current_address - safety_bytes.Length) / (double)(file_length);
                                        report_progress(this, new ProgressChangedEventArgs((int)percentage, null));
                                        DebugUtils.Trace("ExpBoard Updater. Progress: " + percentage.ToString("0.00") + "% (@ 0x" + (start_address+current_address).ToString("X8")+")");
                                    }
                                }
                                else
                                {
                                    DebugUtils.Trace("ExpBoard Updater: error found while writting.");
                                    error = true;
                                }
                            }
                            firmware_file.Close();

                            if (_cancel_requested)
                            {
                                DebugUtils.Trace("ExpBoard Updater: update cancelled.");
                            }

                            // Success needs every byte up to file_length written; after a cancel
                            // the safety bytes are not written, so the zeroed start stays in
                            // flash.
                            success = (!_cancel_requested) && (!error) && (current_address == file_length);

                            /* Write (flash) safety bytes at the end */
                            if (success && safety_bytes.Length > 0)
                            {
                                // The held-back sector goes through WriteBytesInFlash, which
                                // splits its 65536 bytes into 16 frames of 4096.
                                if (WriteBytesInFlash(start_address, safety_bytes, max_bytes_per_frame, timeout_per_frame_ms, read_and_compare))
                                {
                                    DebugUtils.Trace("ExpBoard Updater: written last bytes (safety bytes) @ 0x" + start_address.ToString("X8") + ", flashing completed");
                                    if (report_progress != null)
                                    {
                                        report_progress(this, new ProgressChangedEventArgs(100, null));
                                    }
                                }
                                else
                                {
                                    DebugUtils.Trace("ExpBoard Updater: ERROR! Could not write last bytes (safety bytes) and complete update process @ 0x" + start_address.ToString("X8"));
                                    error = true;
                                    success = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.Trace("ExpBoard Updater: Exception found: "+ex.Message);
                // Any exception ends the run with false after it is reported, including one thrown
                // by a command's ToString for a payload that is too large.
                ExceptionUtils.ReportProblem(ex);
                success = false;
            }
            return success;
        }


        /// <summary>
        /// Writes a block of bytes in the exp.board flash. Data is padded with zeros up to a multiple of 4 bytes
        /// and sent in frames of at most max_bytes_per_frame bytes.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="max_bytes_per_frame"></param>
        /// <param name="timeout_per_frame_ms"></param>
        /// <param name="verify"></param>
        /// <returns></returns>
        private bool WriteBytesInFlash(int start_address, byte[] data, int max_bytes_per_frame, int timeout_per_frame_ms, bool verify)
        {
            byte[] _bytes;
            int byte_count = 0;
            bool error = false;
            byte[] writing_bytes;
            int bytes_to_write;
            int address_offset = 0;
            ExpBoardUpdaterReply updater_reply_read, updater_reply;

            // Example: 10 data bytes give byte_count 12, and _bytes then holds the 10 bytes
            // followed by two zeros.
            byte_count = data.Length;
            while (byte_count % 4 != 0)
            {
                /* Number of bytes supposed to be multiple of 4 (the minimum memory size which can be erased and reprogrammed) */
                byte_count++;
            }
            _bytes = new byte[byte_count];
            for (int i = 0; i < _bytes.Length; i++)
            {
                if (i < data.Length)
                {
                    _bytes[i] = data[i];
                }
                else
                {
                    _bytes[i] = 0;
                }
            }
            // Each pass sends one frame. error starts true so that only a confirmed write clears
            // it, and a dropped link ends the loop with the offset short of the end, which returns
            // false.
            while (this._board.comms.is_connected && (!error) && (address_offset < _bytes.Length))
            {
                error = true;
                /* Prepare this writting frame */
                bytes_to_write = Math.Min(max_bytes_per_frame, _bytes.Length - address_offset);
                // _bytes is already padded, so this rounding only changes the size when
                // max_bytes_per_frame is not itself a multiple of 4.
                while (bytes_to_write % 4 != 0)
                {
                    /* Packet size supposed to be multiple of 4 (the minimum memory size which can be erased and reprogrammed) */
                    bytes_to_write++;
                }
                writing_bytes = new byte[bytes_to_write];
                for (int i = 0; i < writing_bytes.Length; i++)
                {
                    if ((address_offset + i) < _bytes.Length)
                    {
                        writing_bytes[i] = _bytes[address_offset + i];
                    }
                    else
                    {
                        writing_bytes[i] = 0;
                    }
                }

                /* Send write command to the updater, within the expansion board, and wait for reply */
                if (UpdaterMakeTransactionBlocking(timeout_per_frame_ms, new ExpBoardUpdaterCmdWrite((start_address + address_offset), writing_bytes), out updater_reply, typeof(ExpBoardUpdaterReplyWrite)))
                {
                    // The board's reply must echo the frame's address and the exact byte count,
                    // padding included; any difference stops the whole block.
                    error = (((ExpBoardUpdaterReplyWrite)updater_reply).address != start_address + address_offset) ||
                        (((ExpBoardUpdaterReplyWrite)updater_reply).bytes_written != writing_bytes.Length);
                    if (!error && verify)
                    {
                        if (!UpdaterMakeTransactionBlocking(timeout_per_frame_ms, new ExpBoardUpdaterCmdRead((start_address + address_offset), writing_bytes.Length), out updater_reply_read, typeof(ExpBoardUpdaterReplyRead)) ||
                            !Arrays.ByteArraysAreEqual(((ExpBoardUpdaterReplyRead)updater_reply_read).bytes, writing_bytes))
                        {
                            DebugUtils.Trace("ExpBoard Updater - ERROR! Data read after writting does not match sent data @ 0x" + (start_address + address_offset).ToString("X8"));
                            error = true;
                        }
                    }
                    // The offset moves forward even on a mismatch, so the trace below shows the
                    // address just past the failed frame.
                    address_offset += writing_bytes.Length;
                    if (error)
                    {
                        DebugUtils.Trace("ExpBoard Updater Write error @ 0x" + (start_address + address_offset).ToString("X8"));
                    }
                }
                else
                {
                    error = true;
                    DebugUtils.Trace("ExpBoard Updater: error in transaction with updater.");
                    // updater_reply can be null when no reply parsed, hence the check before its
                    // error message is read.
                    if (updater_reply != null && updater_reply.GetType().FullName == typeof(ExpBoardUpdaterReplyError).FullName)
                    {
                        DebugUtils.Trace(((ExpBoardUpdaterReplyError)updater_reply).msg);
                    }
                }
            }
            return ((!error) && (address_offset == _bytes.Length));
        }

        /// <summary>
        /// Only traces download percentages; it matches the progress handler signature so it can be
        /// attached to a download progress event.
        /// </summary>
        protected void OnExpBoardFirmwareDownloadPrintProgressDebugTraces(object sender, ProgressChangedEventArgs e)
        {
            DebugUtils.Trace("ExpBoardUpdater - downloading firmware: " + e.ProgressPercentage.ToString() + "% complete");
        }

        /// <summary>
        /// Sends a fixed text in a PING and succeeds only if a PING reply comes back with exactly
        /// that text; timeout_ms applies to each of up to 10 attempts.
        /// </summary>
        private bool UpdaterAnswersPing(int timeout_ms)
        {
            bool answered = false;
            ExpBoardUpdaterReply reply;

            if (UpdaterMakeTransactionBlocking(timeout_ms, new ExpBoardUpdaterCmdPing("HELLO WORLD!"), out reply, typeof(ExpBoardUpdaterReplyPing)))
            {
                answered = string.Compare("HELLO WORLD!", ((ExpBoardUpdaterReplyPing)reply).echo_msg) == 0;
            }
            return answered;
        }
    }
}
