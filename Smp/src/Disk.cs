/*
 * Mirrors the storage of a connected SMP device: it caches the current folder listing and the disk
 * usage figures, and moves single files between the device and local folders. Listings and figures
 * come from non-blocking device operations whose library callbacks discard the old cache, fill it
 * from the typed reply and raise the data-updated event. The cache is reloaded when the connection
 * comes up and cleared when it drops. Transfers run on one BackgroundWorker for reads and one for
 * writes, each allowing one transfer at a time. They move the file in chunks with retry and
 * back-off, verify the result through DataFile.CheckFileSync and then fire the caller's completion
 * callbacks asynchronously.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using FileSystem;
using Smp2Commands;
using Utils;

namespace Smp
{
    /// <summary>
    /// Represents SMP internal memory
    /// </summary>
    public class Disk : SmpComponent
    {
        /// <summary>
        /// Signature of the callbacks that GetFile and PutFile fire once a transfer worker
        /// finishes, whether or not the file ended up synchronized.
        /// </summary>
        public delegate void FileOpComplete(object sender, FileOpCompleteEventArgs event_args);

        /// <summary>
        /// Returns the cached list itself; each reload or discard assigns a new list instead of
        /// clearing, so a reference obtained earlier keeps the previous listing.
        /// </summary>
        public List<string> folder_names { get { return _folder_names; } }
        public List<string> file_names { get { return _file_names; } }
        public bool has_sd_card { get { return _has_sd; } }
        public string cur_path
        {
            get
            {
                return _cur_path;
            }

            protected set
            {
                // Backslashes become forward slashes, so "\DATA\LOG" is stored as "/DATA/LOG"; a
                // null value would throw here.
                _cur_path = value.Replace('\\', '/');
            }
        }

        /// <summary>
        /// True only after both the disk-info reply and the folder-list reply have been parsed
        /// successfully since the last discard.
        /// </summary>
        public bool info_is_valid { get { return _disk_info_is_valid && _folder_info_is_valid; } }

        public long total_bytes { get { return _total_bytes; } }
        public long free_bytes { get { return _free_bytes; } }

        public long used_bytes { get { return _used_bytes; } }

        public string  local_folder_path { get { return _local_folder.path; } }

        //Constructor
        internal Disk(Communications comms, LocalWatchedFolder local_folder, Sys sys) : base(comms)
        {
            // Caches start empty and marked invalid; the stats request goes out at once, but the
            // folder listing is requested only if the channel already reports a USB connection,
            // otherwise the Connected event triggers it.
            cur_path = "/";
            DiscardFolderData();
            DiscardDiskStatsData();
            _local_folder = local_folder;
            _system = sys;
            LoadDiskStats();

            // comms is dereferenced here, so it must not be null.
            if (comms.is_connected_usb)
            {
                SetFolder(cur_path, op_LoadFolderContentComplete);
            }
            // From here on, connection changes keep the cache in step: reload on Connected, clear
            // on Disconnected.
            _comms.OnConnectionStateChanged += new EventHandler<ConnectionEventArgs>(Disk_ConnectionStateChanged);
        }

        ~Disk()
        {
            // A worker that is still running is only traced, not cancelled.
            if ((_file_getter != null) && (_file_getter.IsBusy))
            {
                DebugUtils.Trace("Disk file_getter background worker STILL WORKING when Disk object was destroyed");
            }

            if ((_file_putter != null) && (_file_putter.IsBusy))
            {
                DebugUtils.Trace("Disk file_putter background worker STILL WORKING when Disk object was destroyed");
            }
        }

        public void Format(EventHandler<DeviceOperationEventArgs> on_complete_user_delegate)
        {
            // No library callback is passed, so the cached listing and disk stats stay as they
            // were until the caller refreshes them.
            RunOperationNonBlocking(new CommandFormatSD(5000), null, on_complete_user_delegate);
        }

        public void DeleteFile(string file_name, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null)
        {
            // Once the device answers, op_DeleteFileComplete re-lists the current folder and
            // reloads the disk stats.
            RunOperationNonBlocking(new CommandFileDelete(file_name, 1000), op_DeleteFileComplete, on_complete_user_delegate);
        }

        public void DeleteFileBlocking(string file_name, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate)
        {
            // Runs on the calling thread and returns only after the transaction ends; BckPutFile
            // uses it to remove an outdated remote file before writing the new one.
            RunOperationBlocking(new CommandFileDelete(file_name, 1000), op_DeleteFileComplete, on_complete_user_delegate);
        }

        public void LoadDiskStats(EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null)
        {
            // op_LoadDiskInfoComplete parses the reply and resets the figures to zero when it is
            // not a disk-info answer.
            RunOperationNonBlocking(new CommandDiskInfo(2000), op_LoadDiskInfoComplete, on_complete_user_delegate);
        }

        public void RefreshCurFolderInfo()
        {
            SetFolder(cur_path, null);
        }

        public void SetFolder(string path, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null)
        {
            // cur_path changes at once, before the device answers; folder_names and file_names
            // still describe the previous folder until op_LoadFolderContentComplete replaces them,
            // and on success cur_path is overwritten with the path the device reports.
            cur_path = path;
            RunOperationNonBlocking(new CommandFileList(cur_path, 5000), op_LoadFolderContentComplete, on_complete_user_delegate);
        }

        public bool GetFile(string remote_path, FileOpComplete guiCallback, ProgressChangedEventHandler progressCallback)
        {
            // Only non-null entries go into the argument dictionary; BckGetFile treats an absent
            // remote path as an error and an absent callback as none.
            bool started_ok = false;
            var args = new Dictionary<string, object>();
            if (remote_path != null)
            {
                args.Add(REMOTE_PATH_STR, remote_path);
            }
            if (guiCallback != null)
            {
                args.Add(GUI_CALLBACK_STR, guiCallback);
            }

            // Only one read transfer may run at a time; a request while the worker is busy is
            // traced and answered with false, nothing is queued.
            if ((_file_getter != null) && (_file_getter.IsBusy))
            {
                DebugUtils.Trace("GetFile: one get transfer already in progress, cannot start another one until finished");
            }
            else
            {
                // A fresh worker is created per transfer, so the progress handler of an earlier
                // call is not carried over.
                _file_getter = new BackgroundWorker();
                _file_getter.WorkerSupportsCancellation = true;

                if (progressCallback != null)
                {
                    _file_getter.WorkerReportsProgress = true;
                    _file_getter.ProgressChanged += new ProgressChangedEventHandler(progressCallback.Invoke);
                }
                else
                {
                    _file_getter.WorkerReportsProgress = false;
                }

                _file_getter.DoWork += new DoWorkEventHandler(BckGetFile);
                _file_getter.RunWorkerAsync(args);
                started_ok = true;
            }

            // True means the worker was started, not that the file arrived; the outcome is
            // delivered through guiCallback.
            return started_ok;
        }

        public bool PutFile(string local_file, string remote_path, FileOpComplete on_complete_callback, ProgressChangedEventHandler progressCallback)
        {
            List<FileOpComplete> callbacks = null;
            // Backslashes are turned into forward slashes before anything else, so remote_path
            // must not be null; the single callback is wrapped in a list for the overload that
            // handles several.
            remote_path = remote_path.Replace('\\', '/');

            if (on_complete_callback != null)
            {
                callbacks = new List<FileOpComplete>();
                callbacks.Add(on_complete_callback);
            }

            return PutFile(local_file, remote_path, callbacks, progressCallback);
        }

        public bool PutFile(string local_file, string remote_path, List<FileOpComplete> on_complete_callbacks, ProgressChangedEventHandler progressCallback)
        {
            bool started_ok = false;
            var args = new Dictionary<string, object>();
            remote_path = remote_path.Replace('\\', '/');

            if (local_file != null)
            {
                args.Add(LOCAL_FILE_PATH_STR, local_file);
            }
            if (remote_path != null)
            {
                args.Add(REMOTE_PATH_STR, remote_path);
            }
            // An empty callback list is treated like null and no callbacks are stored.
            if (on_complete_callbacks != null && on_complete_callbacks.Count > 0)
            {
                args.Add(GUI_CALLBACK_STR, on_complete_callbacks);
            }

            // As in GetFile, a busy write worker means the request is refused and false returned.
            if ((_file_putter != null) && (_file_putter.IsBusy))
            {
                DebugUtils.Trace("Putfile: one get transfer already in progress, cannot start another one until finished");
            }
            else
            {
                _file_putter = new BackgroundWorker();
                _file_putter.WorkerSupportsCancellation = true;

                if (progressCallback != null)
                {
                    _file_putter.WorkerReportsProgress = true;
                    _file_putter.ProgressChanged += new ProgressChangedEventHandler(progressCallback.Invoke);
                }
                else
                {
                    _file_putter.WorkerReportsProgress = false;
                }

                _file_putter.DoWork += new DoWorkEventHandler(BckPutFile);
                _file_putter.RunWorkerAsync(args);
                started_ok = true;
            }

            return started_ok;
        }

        public void CancelCurrentFileTransfers()
        {
            // CancelAsync only sets CancellationPending; each worker checks it at the top of its
            // chunk loop, so the packet in flight completes first and the completion callbacks
            // still run afterwards.
            if ((_file_putter != null) && (_file_putter.IsBusy))
            {
                _file_putter.CancelAsync();
            }

            if ((_file_getter != null) && (_file_getter.IsBusy))
            {
                _file_getter.CancelAsync();
            }
        }

        public void DeleteAllData(EventHandler<DeviceOperationEventArgs> on_complete_callback = null, int timeout = 300000)
        {
            // Runs on the calling thread, which stays blocked until the transaction ends; timeout
            // is handed to the command unchanged and no library callback refreshes the cache
            // afterwards.
            RunOperationBlocking(new CommandDeleteAllData(timeout), null, on_complete_callback);
        }

        public void DeleteAllMeasurements(EventHandler<DeviceOperationEventArgs> on_complete_callback = null, int timeout = 300000)
        {
            // Same blocking pattern as DeleteAllData, with the measurement-only command.
            RunOperationBlocking(new CommandDeleteAllMeasurements(timeout), null, on_complete_callback);
        }

        public bool CheckRemoteFileExistence(string remote_file_name, out bool exists)
        {
            // The return value says whether the device gave a definite answer: True gives exists
            // true and returns true, False gives false and true, Undetermined or any other state
            // gives false and false, so exists is meaningful only when the method returns true.
            bool determined;
            DataFile file_to_check = new DataFile(_comms, remote_file_name, new LocalWatchedFolder("C:\\"), "");
            file_to_check.CheckFileSync();
            switch (file_to_check.exists_remotely)
            {
                case DataUtils.TriStateBool.True:
                    exists = true;
                    determined = true;
                    break;
                case DataUtils.TriStateBool.False:
                    exists = false;
                    determined = true;
                    break;

                case DataUtils.TriStateBool.Undetermined:
                default:
                    exists = false;
                    determined = false;
                    break;
            }
            return determined;
        }

        /// <summary>
        /// Body of the read worker: runs on a BackgroundWorker thread and ends by handing the
        /// outcome to guiCallback, if one was given.
        /// </summary>
        private void BckGetFile(object sender, DoWorkEventArgs e)
        {
            FileOpCompleteEventArgs op_complete_args;
            FileOpComplete guiCallback = null;
            DataFile local_copy = null;
            object temp_object;
            string remote_path = null;
            int errors = 0;
            var worker = sender as BackgroundWorker;

            // The dictionary built in GetFile carries the remote path and a single FileOpComplete
            // under their constant keys.
            var args = e.Argument as Dictionary<string, object>;
            if (args.TryGetValue(REMOTE_PATH_STR, out temp_object))
            {
                remote_path = (string)temp_object;
            }
            if (args.TryGetValue(GUI_CALLBACK_STR, out temp_object))
            {
                guiCallback = (FileOpComplete)temp_object;
            }

            DateTime start_time = DateTime.Now;
            // Without a remote path nothing is transferred and local_copy stays null, which later
            // yields a failure result with a time of -1.
            if (remote_path == null)
            {
                DebugUtils.Trace("GetFile ERROR. Remote path is null, cannot proceed");
            }
            else
            {
                // The destination is the configured local folder plus the remote file name, e.g.
                // remote "/DATA/A.CSV" with local folder "D:\in" gives "D:\in\A.CSV".
                string local_file_full_path = Path.Combine(_local_folder.path, Path.GetFileName(remote_path));
                local_copy = new DataFile(_comms, remote_path, new LocalWatchedFolder(Path.GetDirectoryName(local_file_full_path)), "");
                // A first sync check skips the transfer entirely when an identical copy is already
                // in place.
                local_copy.CheckFileSync();

                if (local_copy.is_synchronized)
                {
                    DebugUtils.Trace("GetFile " + Path.GetFileName(remote_path) + ": there is an exact copy of the file already in the destination folder, won't upload again.");
                    if (worker.WorkerReportsProgress)
                    {
                        worker.ReportProgress(100);
                    }
                }
                else
                {
                    if (local_copy.exists_locally) //It is not synchronized (else break), but name-based checks return true ==> Files have same name but different md5
                    {
                        DebugUtils.Trace("GetFile " + Path.GetFileName(remote_path) + ": found a file with the same name but different content in the destination folder, it was deleted.");
                    }
                    // Any local file of that name is removed before writing, with a four-second
                    // TimeSpan passed to FileDeleteSafe.
                    FileUtils.FileDeleteSafe(local_file_full_path, new TimeSpan(0, 0, 4));

                    // A second DataFile, bound to the watched local folder, receives the chunks.
                    local_copy = new DataFile(_comms, remote_path, _local_folder, "");

                    DateTime file_transfer_start_time = DateTime.Now;
                    // Reading starts only if the remote MD5 and size can be fetched; otherwise
                    // nothing is read and the callback reports the file as not synchronized.
                    if (local_copy.GetRemoteMd5AndSize())
                    {
                        long current_addr = 0;
                        // Per-read timeout, halved after each failed read down to a floor of 200:
                        // 30000, 15000, 7500, 3750, 1875, 937, 468, 234, then 200.
                        int timeout = 30000;
                        Reply answer = null;

                        // Stops on cancellation, lost connection, a completed sync,
                        // FILE_RETR_MAX_ERRORS failed reads, or once current_addr reaches the
                        // remote size; errors are never decremented here, so the limit counts
                        // every failure of the transfer.
                        while ((!worker.CancellationPending) && (_comms.is_connected) && (!local_copy.is_synchronized) && (errors < Properties.Settings.Default.FILE_RETR_MAX_ERRORS) && (current_addr < local_copy.remote_size_bytes))
                        {
                            if (worker.WorkerReportsProgress)
                            {
                                // Progress is the share already received, e.g. 512 of 2048 bytes
                                // reports 25.
                                worker.ReportProgress((int)((100.0 * current_addr) / local_copy.remote_size_bytes), null);
                            }

                            bool ok = false;
                            ReplyFileRead bin_file = null;
                            if (_comms.DoTransactionBlocking(new CommandFileRead(remote_path, current_addr, timeout, 2000), ref answer))
                            {
                                if (answer.GetTypedResult(out bin_file))
                                {
                                    // A chunk is accepted only if it starts exactly at the
                                    // expected address and the DataFile takes it; otherwise the
                                    // same address is requested again on the next pass.
                                    if ((current_addr == bin_file.data_start_ptr) && (local_copy.ProcessResponse(bin_file)))
                                    {
                                        // The next read begins right after the bytes just
                                        // received, so chunk sizes follow the device's replies.
                                        current_addr = bin_file.data_start_ptr + bin_file.data_size_bytes;
                                        ok = true;
                                    }
                                }
                            }
                            if (!ok)
                            {
                                errors++;
                                timeout = timeout / 2;
                                if (timeout < 200) { timeout = 200; }
                            }

                            if ((current_addr >= local_copy.remote_size_bytes) && (sender != null))
                            {
                                if (worker.WorkerReportsProgress)
                                {
                                    (sender as BackgroundWorker).ReportProgress(100);
                                }
                            }
                        }//while not done
                        // Remote data held by local_copy is dropped before the final sync check,
                        // which decides whether the transfer counts as a success.
                        local_copy.ForgetRemoteData();
                        local_copy.CheckFileSync();
                        if (local_copy.is_synchronized)
                        {
                            // Throughput is local size over elapsed seconds, e.g. 1048576 bytes in
                            // 4 s gives 262144 bytes per second before formatting.
                            TimeSpan time_elapsed = DateTime.Now - file_transfer_start_time;
                            DebugUtils.Trace("Uploaded " + Path.GetFileName(remote_path) + " in " + StringUtils.FormatTimeSpan(time_elapsed, 0) + " @ " + FileInfoFormatString.GetReadableDiskSpace((long)(1.0 * local_copy.local_size_bytes / time_elapsed.TotalSeconds)) + "/s");
                        }
                    }
                }//else, file copy
            }//else, remote arg not null

            TimeSpan total_operation_time = DateTime.Now - start_time;

            // Cancellation is flagged even when the file completed before the request was seen.
            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
            }

            // A result is built even on failure: without a DataFile it is false, null and -1;
            // otherwise the sync state, the file and the total seconds.
            if (guiCallback != null)
            {
                if (local_copy == null)
                {
                    op_complete_args = new FileOpCompleteEventArgs(false, null, -1);
                }
                else
                {
                    op_complete_args = new FileOpCompleteEventArgs(local_copy.is_synchronized, local_copy, total_operation_time.TotalSeconds);
                }

                // The callback runs through the delegate's BeginInvoke on a thread-pool thread, so
                // the worker completes without waiting for it; EndInvoke is passed as the async
                // callback to finish the call.
                var callback = new Action(() => { guiCallback(this, op_complete_args); });    //Call GUI callbacks
                callback.BeginInvoke(new AsyncCallback(callback.EndInvoke), null);
            }
        }

        /// <summary>
        /// Body of the write worker: validates the arguments, sends the local file in chunks that
        /// shrink on errors and grow back on success, verifies the result and then calls every
        /// completion callback.
        /// </summary>
        private void BckPutFile(object sender, DoWorkEventArgs e)
        {
            FileOpCompleteEventArgs op_complete_args;
            int max_msg_size;
            List<FileOpComplete> guiCallbacks = null;
            DataFile remote_copy = null;
            object temp_object;
            string local_file = null;
            string remote_path = null;
            int errors = 0;
            bool ok;
            Reply answer = null;
            int packet_size;
            byte[] buffer;
            int offset = 0;
            long local_file_size;
            int nbytes;

            var worker = sender as BackgroundWorker;

            // Unlike the read worker, the callback entry here is a List of FileOpComplete.
            var args = e.Argument as Dictionary<string, object>;
            if (args.TryGetValue(LOCAL_FILE_PATH_STR, out temp_object))
            {
                local_file = (string)temp_object;
            }
            if (args.TryGetValue(GUI_CALLBACK_STR, out temp_object))
            {
                guiCallbacks = (List<FileOpComplete>)temp_object;
            }
            if (args.TryGetValue(REMOTE_PATH_STR, out temp_object))
            {
                remote_path = (string)temp_object;
            }

            DateTime start_time = DateTime.Now;

            if (local_file == null)
            {
                DebugUtils.Trace("PutFile ERROR. Local file path is null");
                //Don't even proceed.
            }
            else if (remote_path == null)
            {
                DebugUtils.Trace("PutFile ERROR. Remote file path is null");
            }
            else
            {
                //Actual PUT File transfer operation
                var file_info = new FileInfo(local_file);
                // Remote names must fit 8.3: the extension length includes the dot, so up to four
                // characters pass, and the name without extension may have at most eight;
                // "/DATA/REPORT01.TXT" passes, "/DATA/MEASUREMENT.CSV" fails on the name.
                int remote_extension_length = Path.GetExtension(remote_path).Length;
                int remote_name_length = Path.GetFileName(remote_path).Length - remote_extension_length;
                if (!file_info.Exists)
                {
                    DebugUtils.Trace("PutFile " + Path.GetFileName(remote_path) + " ERROR. Local file does not exist.");
                    //Don't even proceed.
                }
                else if (remote_extension_length > 4)
                {
                    DebugUtils.Trace("PutFile " + Path.GetFileName(remote_path) + " ERROR. Extension of the remote file has more than 3 characters.");
                }
                else if (remote_name_length > 8)
                {
                    DebugUtils.Trace("PutFile " + Path.GetFileName(remote_path) + " ERROR. Name of the remote file has more than 8 characters.");
                }
                else
                {
                    // The DataFile pairs the remote path with the local file so CheckFileSync can
                    // compare both sides.
                    remote_copy = new DataFile(_comms, remote_path, new LocalWatchedFolder(Path.GetDirectoryName(local_file)), Path.GetFileName(local_file));

                    remote_copy.CheckFileSync();
                    // An identical remote copy ends the work early, and remote_copy stays set so
                    // the callbacks report success.
                    if (remote_copy.is_synchronized)
                    {
                        DebugUtils.Trace("PutFile " + Path.GetFileName(remote_path) + ": there is an exact copy of the file already in the device, won't download again.");
                        if (worker.WorkerReportsProgress)
                        {
                            worker.ReportProgress(100);
                        }
                    }
                    else
                    {
                        // A remote file that exists or whose existence is undetermined is deleted
                        // first with a blocking call, before any packet is written; the trace is
                        // written only when existence was certain.
                        if (remote_copy.exists_remotely == DataUtils.TriStateBool.True || remote_copy.exists_remotely == DataUtils.TriStateBool.Undetermined)
                        {
                            DeleteFileBlocking(remote_path, null);
                            if (remote_copy.exists_remotely == DataUtils.TriStateBool.True)
                            {
                                DebugUtils.Trace("PutFile " + Path.GetFileName(remote_path) + ": found a file with the same name but different content in the device. It was deleted.");
                            }
                        }

                        // Cleared so that any exit before a successful final check reports failure
                        // to the callbacks.
                        remote_copy = null;

                        //Maximum packet size depends on the file type
                        if (FileUtils.IsTextfile(local_file))
                        {
                            // With comms_in_buff_size 4096, text files get 4096 - 861 = 3235 bytes
                            // per packet and other files 3 * 3235 / 4 = 2426; the floor is 50
                            // bytes.
                            max_msg_size = Math.Max(50, _system.comms_in_buff_size - 861);
                        }
                        else
                        {
                            max_msg_size = Math.Max(50, 3 * (_system.comms_in_buff_size - 861) / 4);
                        }


                        //Initial packet size is this big, might be reduced by channel errors
                        packet_size = max_msg_size;
                        local_file_size = file_info.Length;

                        //PUT file operation
                        FileStream file_stream = new FileStream(local_file, FileMode.Open, FileAccess.Read);
                        BinaryReader stream_file_contents = new BinaryReader(file_stream);
                        offset = 0;
                        buffer = new byte[packet_size];

                        // Stops on cancellation, lost connection, end of file, or once
                        // FILE_PUT_MAX_ERRORS is reached; because successes decrement errors, the
                        // limit counts net failures rather than all failures.
                        while ((!worker.CancellationPending) && (_comms.is_connected) && (offset < local_file_size) && (errors < Properties.Settings.Default.FILE_PUT_MAX_ERRORS))
                        {
                            if (worker.WorkerReportsProgress)
                            {
                                worker.ReportProgress((int)((100.0 * offset) / (local_file_size)), null);
                            }

                            // The buffer follows packet_size, which may have changed after the
                            // previous packet, and is shortened for the final partial read so only
                            // real file bytes are sent.
                            if (buffer.Length != packet_size)
                            {
                                Array.Resize(ref buffer, packet_size);
                            }
                            // Reading restarts at offset, which only moves on a successful reply,
                            // so a rejected packet is resent from the same place.
                            stream_file_contents.BaseStream.Seek(offset, SeekOrigin.Begin);
                            nbytes = stream_file_contents.Read(buffer, 0, packet_size);
                            if (nbytes != packet_size)
                            {
                                Array.Resize(ref buffer, nbytes);
                            }

                            ok = false;
                            if (_comms.DoTransactionBlocking(new CommandFileWrite(remote_path, offset, buffer, 5000), ref answer))
                            {
                                ReplyFileWrite file_write_response;
                                ReplyError error_reply;

                                if (answer.GetTypedResult(out file_write_response))
                                {
                                    ok = true;
                                    // The device's own offset plus bytes written becomes the next
                                    // offset, so a partial write continues where the device
                                    // stopped.
                                    offset = (int)(file_write_response.offset + file_write_response.bytes_written);
                                }
                                else if (answer.GetTypedResult(out error_reply))
                                {
                                    DebugUtils.Trace("Put file " + Path.GetFileName(remote_path) + ". Packet error: " + error_reply.error_message);
                                }
                            }
                            if (!ok)
                            {
                                errors++;
                                // Each failure shrinks the packet by a factor of 1.5 down to 50
                                // bytes, e.g. 2426, 1617, 1078.
                                packet_size = Math.Max((int)(packet_size / 1.5), 50); //Reduce the packet size
                                DebugUtils.Trace("Put file " + Path.GetFileName(remote_path) + " packet ERROR. Packet size = " + packet_size);
                            }
                            else
                            {
                                // After a success the size grows by 20% toward max_msg_size, e.g.
                                // 1078, 1293, 1551.
                                if (packet_size < max_msg_size)
                                {
                                    packet_size = Math.Min(max_msg_size, (int)(packet_size * 1.2));  //Recover the packet size ONLY if there were no errors. Not to increment the number of errors every time a large packet is corrupted
                                }
                                if ((errors) > 0) //Partial recovery
                                {
                                    // One successful packet cancels one earlier failure.
                                    errors--;
                                    DebugUtils.Trace("Put file " + Path.GetFileName(remote_path) + ". Channel recovered. Put file packet OK. Packet size = " + packet_size);
                                }
                            }
                        }//while not end, !error
                        // Closed once the loop ends, before the result is checked.
                        stream_file_contents.Close();
                        file_stream.Close();

                        // If the loop stopped short of the file size this block is skipped and
                        // remote_copy is still null, so the callbacks report failure.
                        if (local_file_size == offset) //true if the whole file was written
                        {
                            //Try checking if the file is considered the same now
                            System.Threading.Thread.Sleep(1000);
                            // After a one-second pause a fresh DataFile re-checks the remote file;
                            // on a mismatch the remote file is deleted with a non-blocking request
                            // and remote_copy is cleared to mark failure.
                            remote_copy = new DataFile(_comms, remote_path, new LocalWatchedFolder(Path.GetDirectoryName(local_file)), Path.GetFileName(local_file));
                            remote_copy.CheckFileSync();
                            if (!remote_copy.is_synchronized)
                            {
                                DeleteFile(remote_path, null);
                                DebugUtils.Trace("PutFile " + Path.GetFileName(remote_path) + " ERROR. After downloading file is not synchronized");
                                remote_copy = null;
                            }

                            if (worker.WorkerReportsProgress)
                            {
                                worker.ReportProgress(100);
                            }

                            if (remote_copy == null)
                            {
                                DebugUtils.Trace("PutFile " + Path.GetFileName(remote_path) + " FAILED");
                            }
                            else
                            {
                                TimeSpan time_elapsed = DateTime.Now - start_time;
                                DebugUtils.Trace("Downloaded " + Path.GetFileName(remote_path) + " in " + StringUtils.FormatTimeSpan(time_elapsed, 0) + " @ " + FileInfoFormatString.GetReadableDiskSpace((long)(1.0 * local_file_size / time_elapsed.TotalSeconds)) + "/s");
                            }
                        }
                    }//else, file previously synchronized
                }//else, remote path size OK
            }//else, args are OK

            TimeSpan total_operation_time = DateTime.Now - start_time;

            // Cancellation is flagged regardless of how far the transfer got.
            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
            }

            if (guiCallbacks != null)
            {
                if (remote_copy == null)
                {
                    op_complete_args = new FileOpCompleteEventArgs(false, null, -1);
                }
                else
                {
                    op_complete_args = new FileOpCompleteEventArgs(remote_copy.is_synchronized, remote_copy, total_operation_time.TotalSeconds);
                }

                // Every callback gets the same result object and is started separately through
                // BeginInvoke on a thread-pool thread, so they may run concurrently and in any
                // order.
                foreach (FileOpComplete callback in guiCallbacks)
                {
                    var new_thread = new Action(() => { callback(this, op_complete_args); });    //Call GUI callbacks
                    new_thread.BeginInvoke(new AsyncCallback(new_thread.EndInvoke), null);
                }
            }
        }

        /// <summary>
        /// Starts two separate non-blocking operations; their replies arrive independently, in no
        /// guaranteed order.
        /// </summary>
        private void op_DeleteFileComplete(object sender, DeviceOperationEventArgs event_args)
        {
            SetFolder(cur_path);
            LoadDiskStats();
        }

        private void op_LoadFolderContentComplete(object sender, DeviceOperationEventArgs event_args)
        {
            //Answer parsing and update
            DiscardFolderData();

            // Runs on the operation's worker thread; the cache was cleared first, so a reply that
            // is not a file list leaves empty lists and an invalid flag, and the data-updated
            // event is raised either way.
            ReplyFileList file_list;
            if (event_args.answer.GetTypedResult<ReplyFileList>(out file_list))
            {
                // The device-reported path replaces the requested one.
                cur_path = file_list.listed_path;
                _folder_names = file_list.folders;
                _file_names = file_list.files;

                _folder_info_is_valid = true;
            }
            RaiseDataUpdatedEvent();
        }

        private void op_LoadDiskInfoComplete(object sender, DeviceOperationEventArgs event_args)
        {
            // Same pattern as the folder listing: the figures stay zero and invalid unless the
            // reply parses as disk info.
            DiscardDiskStatsData();

            ReplyDiskInfo disk_info;
            if (event_args.answer.GetTypedResult(out disk_info))
            {
                _has_sd = disk_info.has_sd_card;
                _free_bytes = disk_info.free_bytes;
                _total_bytes = disk_info.total_bytes;
                _used_bytes = disk_info.used_bytes;

                _disk_info_is_valid = true;
            }
            RaiseDataUpdatedEvent();
        }

        private void Disk_ConnectionStateChanged(object sender, ConnectionEventArgs event_args)
        {
            // Other connection states leave the cache untouched.
            if (event_args.conn_status == ConnectionEventArgs.Status.Connected)
            {
                LoadDiskStats();
                SetFolder(cur_path);
            }
            else if (event_args.conn_status == ConnectionEventArgs.Status.Disconnected)
            {
                DiscardDiskStatsData();
                DiscardFolderData();
            }
        }

        /// <summary>
        /// Resets every disk figure to zero and marks them invalid; always returns true.
        /// </summary>
        private bool DiscardDiskStatsData()
        {
            _disk_info_is_valid = false;
            _has_sd = false;
            _total_bytes = 0;
            _free_bytes = 0;
            _used_bytes = 0;
            return true;
        }

        /// <summary>
        /// Marks the listing invalid and swaps in new empty lists; always returns true.
        /// </summary>
        private bool DiscardFolderData()
        {
            _folder_info_is_valid = false;
            _file_names = new List<string>();
            _folder_names = new List<string>();
            return true;
        }

        /// <summary>
        /// Keys for the argument dictionary handed to the workers; under GUI_CALLBACK_STR, GetFile
        /// stores one FileOpComplete and PutFile a list.
        /// </summary>
        private const string GUI_CALLBACK_STR = "guiCallback";
        private const string REMOTE_PATH_STR = "remote_path";
        private const string LOCAL_FILE_PATH_STR = "local_path";
        private string _cur_path;
        /// <summary>
        /// Each worker is replaced per transfer and checked with IsBusy, which allows one read and
        /// one write at a time; the two can run concurrently.
        /// </summary>
        private BackgroundWorker _file_getter;
        private BackgroundWorker _file_putter;

        private List<string> _file_names;
        private List<string> _folder_names;
        private long _free_bytes;
        private bool _disk_info_is_valid;
        private bool _folder_info_is_valid;
        private bool _has_sd;
        private LocalWatchedFolder _local_folder;
        private long _total_bytes;
        private long _used_bytes;
        /// <summary>
        /// Supplies comms_in_buff_size for sizing write packets.
        /// </summary>
        Sys _system;
    }
}//Smp
