/*
 * Carries the results of device operations and keeps a local-versus-remote picture of one device
 * file. Two event-argument classes wrap a finished file operation or a device reply for handlers.
 * DataFile pairs a remote path with a file inside a watched local folder. It fills remote
 * existence, size and MD5 from replies sent through the shared Communications object, and reads
 * the local size and MD5 from disk on every access. is_synchronized combines both sides, so it can
 * only be true after an MD5 reply has been processed.
 */
using System;
using RJCP.IO.Ports;
using System.Diagnostics;
using System.IO;
using FileSystem;

namespace Smp
{
    public class FileOpCompleteEventArgs : EventArgs
    {
        public DataFile data_file;
        public bool is_synchronized;
        public double total_time_seconds;

        #region Constructor & Destructor
        /// <summary>
        /// total_seconds stays -1.0 when the caller passes no elapsed time.
        /// </summary>
        public FileOpCompleteEventArgs(bool is_synchronized, DataFile data_file, double total_seconds = -1.0)
        {
            this.data_file = data_file;
            this.is_synchronized = is_synchronized;
            this.total_time_seconds = total_seconds;
        }
        #endregion
    }

    public class DeviceOperationEventArgs : EventArgs
    {
        public Smp2Commands.Reply answer;
        public bool is_success;

        #region Constructor & Destructor
        /// <summary>
        /// A null reply is replaced by an empty Reply with is_success false, so handlers can call
        /// methods on answer without a null check. Otherwise success mirrors the reply's
        /// is_result_reply flag.
        /// </summary>
        public DeviceOperationEventArgs(Smp2Commands.Reply reply)
        {
            answer = reply;
            if (reply != null)
            {
                is_success = reply.is_result_reply;
            }
            else
            {
                answer = new Smp2Commands.Reply();
                is_success = false;
            }
        }
        #endregion

        /// <summary>
        /// True when there is nothing to read: no arguments, no answer, or an answer whose XML
        /// document has empty inner text.
        /// </summary>
        public static bool IsEmptyOrNull(DeviceOperationEventArgs event_args)
        {
            return    (event_args == null)
                   || (event_args.answer == null)
                   || (string.IsNullOrEmpty(event_args.answer.xml_doc.InnerText));
        }
    }


    // -- Data classes --

    //
    // FILES
    // 
    public class DataFile
    {
        #region Protected variables
        /// <summary>
        /// Shared channel used for the blocking file-info and MD5 transactions.
        /// </summary>
        protected Communications _comms;
        protected string _remote_path = string.Empty;
        protected string _local_path = string.Empty;
        /// <summary>
        /// Starts as DontKnow. The ProcessResponse overloads set it to Yes, and ForgetRemoteData
        /// resets it so the next check queries the device again.
        /// </summary>
        protected Utils.DataUtils.TriStateBool _exists_remotely = Utils.DataUtils.TriStateBool.DontKnow;
        /// <summary>
        /// -1 means the remote size is unknown; is_synchronized rejects negative sizes.
        /// </summary>
        protected long _remote_size_bytes = -1;
        /// <summary>
        /// Empty until an MD5 reply arrives; md5_matches treats empty as a mismatch.
        /// </summary>
        protected string _remote_md5 = string.Empty;
        protected bool _is_locally_edited = false;
        protected LocalWatchedFolder _local_sync_folder = null;
        #endregion
        #region Public variables, properties
        public bool is_locally_edited { get { return _is_locally_edited; } }


        public string remote_path { get { return _remote_path; } }

        public string local_path { get { return _local_path; } }

        public bool exists_locally
        {
            get
            {
                return File.Exists(_local_path);
            }
        }

        public Utils.DataUtils.TriStateBool exists_remotely { get { return _exists_remotely; } }

        /// <summary>
        /// Every test must pass, checked left to right. The last one hashes the whole local file,
        /// so reading this property costs a full file read whenever the earlier tests pass.
        /// </summary>
        public bool is_synchronized
        {
            get { return    exists_locally
                        && exists_remotely == Utils.DataUtils.TriStateBool.Yes
                        && !is_locally_edited
                        && remote_size_bytes >= 0
                        && remote_size_bytes == local_size_bytes
                        && md5_matches; }
        }

        public long remote_size_bytes { get { return _remote_size_bytes; } }

        /// <summary>
        /// Gives -1 when the local file does not exist. That can never equal the remote size,
        /// because negative remote sizes are rejected first.
        /// </summary>
        public long local_size_bytes 
        {
            get
            {
                long size = -1;
                FileInfo lfi = new FileInfo(_local_path);
                if(lfi.Exists)
                {
                    size = lfi.Length;
                }
                return size;
            }
        }
        #endregion


        protected bool md5_matches { 
            get { 
                // Case-insensitive, so an upper-case hex string from the reply still matches the
                // lower-case local hash.
                return _remote_md5 != String.Empty
                    && string.Compare(local_md5, _remote_md5, ignoreCase : true) == 0; } 
        }

        protected string local_md5
        {
            get
            {
                string md5_str = String.Empty;
                //
                // Always try to re-calculate the local MD5
                //
                
                try
                {
                    // The stream is opened for reading with shared read access and a two-second
                    // wait passed to WaitAndOpenFile. Any failure, such as a missing or locked
                    // file, is swallowed and leaves the result empty, which md5_matches counts as
                    // a mismatch.
                    using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                    {
                        using (FileStream fs_for_md5 = FileSystem.FileUtils.WaitAndOpenFile(_local_path, FileAccess.Read, FileShare.Read, new TimeSpan(0, 0, 2)))
                        {
                            // Hex bytes joined without dashes and lower-cased, giving a
                            // 32-character string.
                            md5_str = BitConverter.ToString(md5.ComputeHash(fs_for_md5)).Replace("-", "").ToLower();
                        }
                    }
                }
                catch (Exception)
                {
                }

                return md5_str;
            }
        }


        #region Constructors & Destructors
        /// <summary>
        /// local_folder must not be null because its path is read here. With no local name, the
        /// last segment of the remote name is used: remote "logs/run.csv" in a folder "sync" gives
        /// "sync/run.csv" joined with the platform separator.
        /// </summary>
        public DataFile(Communications comms, string remote_name, LocalWatchedFolder local_folder, string local_file_name = "")
        {
            _comms = comms;
            _remote_path = remote_name;
            if (local_file_name == String.Empty)
            {
                local_file_name = Path.GetFileName(remote_name);
            }

            _local_sync_folder = local_folder;
            _local_path = Path.Combine(_local_sync_folder.path, local_file_name);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Blocking file-info request. Only a successful transaction with a file-info reply updates
        /// the fields; otherwise existence stays as it was.
        /// </summary>
        internal void CheckRemoteExistenceAndGetSize()
        {
            Smp2Commands.Reply answ = null;
            Smp2Commands.ReplyFileInfo reply;

            if (_comms.DoTransactionBlocking(new Smp2Commands.CommandFileInfo(remote_path), ref answ))
            {
                if (answ.GetTypedResult<Smp2Commands.ReplyFileInfo>(out reply))
                {
                    ProcessResponse(reply);
                }
            }
        }
        

        /// <summary>
        /// Clears cached remote existence and size so CheckFileSync and GetMD5CalculationTimeMsec
        /// query the device again; the stored remote MD5 is left as it is.
        /// </summary>
        internal void ForgetRemoteData()
        {
            _exists_remotely = Utils.DataUtils.TriStateBool.DontKnow;
            _remote_size_bytes = -1;
        }


        /// <summary>
        /// Makes up to three attempts to bring the remote MD5 up to date. Each attempt first
        /// refreshes remote existence if it is unknown. It stops at once when the remote file is
        /// known absent or the local file is missing, since there is nothing to compare. Otherwise
        /// it asks for the MD5 with a timeout scaled to the remote size and stores the reply. An
        /// attempt in which existence stays unknown, or the transaction fails, just uses up a try.
        /// </summary>
        internal void CheckFileSync()
        {
            Smp2Commands.Reply answ = null;
            Smp2Commands.ReplyFileMd5 crfm_ans;
            DateTime datetime_before;
            TimeSpan time_passed;
            int cmd_timeout_ms;
            
            bool command_completed = false;
            UInt32 tries_left = 3;

            while (!command_completed && (tries_left > 0))
            {
                // -- Retrieve file info, if needed --
                if (this.exists_remotely == Utils.DataUtils.TriStateBool.DontKnow)
                    CheckRemoteExistenceAndGetSize();

                if (this.exists_remotely == Utils.DataUtils.TriStateBool.No || !this.exists_locally)
                {
                    command_completed = true;   // -- => We didn't fail, but there's nothing that we can do. --
                } 
                // -- Retrieve MD5 remotely, and check versus our local --
                else if (this.exists_remotely == Utils.DataUtils.TriStateBool.Yes
                         && GetMD5CalculationTimeMsec(out cmd_timeout_ms))
                {
                    datetime_before = DateTime.Now;

                    if (_comms.DoTransactionBlocking(new Smp2Commands.CommandFileMd5(remote_path, cmd_timeout_ms), ref answ))
                    {
                        if (answ.GetTypedResult<Smp2Commands.ReplyFileMd5>(out crfm_ans))
                        {
                            time_passed = DateTime.Now - datetime_before;
                            // Throughput is bytes over elapsed seconds: a 10 MB file hashed in 2 s
                            // is logged at about 5 MB/s.
                            Utils.DebugUtils.Trace (string.Format(
                                                            "Retrieved MD5 of {0} ({1}) in {2} @ {3}/s", 
                                                            Path.GetFileName (this.remote_path),
                                                            FileSystem.FileInfoFormatString.GetReadableDiskSpace(crfm_ans.file_size),
                                                            Utils.StringUtils.FormatTimeSpan(time_passed),
                                                            FileSystem.FileInfoFormatString.GetReadableDiskSpace((long)(crfm_ans.file_size * 1.0 / time_passed.TotalSeconds))));
                            ProcessResponse(crfm_ans);
                            command_completed = true;
                        }
                    }
                }

                --tries_left;
            } // -- End while(up to 3 tries) --            
        }//...CheckFileSync()

        /// <summary>
        /// Writes one chunk of a file-read reply into the local file at the reply's offset. Only
        /// file names are compared, case-insensitively, so reply "A/LOG.TXT" matches remote
        /// "b/log.txt". Returns false on a name mismatch or any I/O exception.
        /// </summary>
        internal bool ProcessResponse(Smp2Commands.ReplyFileRead file_retr_response)
        {
            bool ret = false;
            try
            {
                // -- Check that this is what we meant to get (just in case) --
                if (string.Compare(Path.GetFileName(file_retr_response.file_name), Path.GetFileName(_remote_path), true /* =ignore case */) == 0)
                {
                    _exists_remotely = Utils.DataUtils.TriStateBool.Yes;
                    _remote_size_bytes = file_retr_response.file_size_bytes;

                    // -- Store the data in the file --
                    using (BinaryWriter bw = new BinaryWriter(
                                                new FileStream (_local_path, FileMode.OpenOrCreate)))
                    {
                        // Seek to the appropriate place in the file.
                        // Binary writers take Int32 as argument value for seek, but this may not be
                        // enough if the file is big, so we might have to move in several steps.
                        long seek_len = file_retr_response.data_start_ptr;
                        // Seeks start from position zero of the new stream. An offset of
                        // 5,000,000,000 becomes two steps of 2,147,483,647 and a final step of
                        // 705,032,706.
                        while (seek_len > Int32.MaxValue)
                        {
                            bw.Seek(Int32.MaxValue, SeekOrigin.Current);
                            seek_len -= Int32.MaxValue;
                        }
                        bw.Seek((Int32)seek_len, SeekOrigin.Current);

                        // The file is opened without truncation, so chunks written at other
                        // offsets stay in place, as do any bytes past this chunk from an older
                        // copy.
                        bw.Write(file_retr_response.data_as_bytes);
                        bw.Close();

                        ret = true;
                    }
                }
            }
            catch
            {
                ret = false;
            }
            return ret;
        }//...ProcessResponse


        /// <summary>
        /// Records size and existence from a file-info reply; the remote MD5 is untouched.
        /// </summary>
        internal void ProcessResponse(Smp2Commands.ReplyFileInfo reply_file_info)
        {
            this._remote_size_bytes = reply_file_info.file_size;
            this._exists_remotely = Utils.DataUtils.TriStateBool.Yes;
        }

        internal void ProcessResponse(Smp2Commands.ReplyFileMd5 reply_file_md5)
        {
            this._remote_md5 = reply_file_md5.file_md5;
            this._remote_size_bytes = reply_file_md5.file_size;
            this._exists_remotely = Utils.DataUtils.TriStateBool.Yes;
        }


        /// <summary>
        /// Success means only that the reply's file name matches the local file name, ignoring case
        /// and directories.
        /// </summary>
        internal bool ProcessResponse(Smp2Commands.ReplyFileWrite write_response)
        {
            bool is_success = false;
            if (string.Compare(Path.GetFileName(write_response.file_path), Path.GetFileName(_local_path), true /* =ignore case */) == 0)
            {
                is_success = true;
            }
            return is_success;
        }


        /// <summary>
        /// Returns true only once the remote file is known to exist. msec is then twice (0.00173084
        /// × size + 1000), truncated before doubling: a 1,000,000-byte file gives 2 × 2730 = 5460
        /// ms. Known absence ends the loop and returns false with msec at -1. Up to three file-info
        /// queries are made while existence stays unknown.
        /// </summary>
        internal bool GetMD5CalculationTimeMsec(out int msec)
        {
            bool is_success = false;
            bool retrieved_remote_info = false;
            UInt32 tries_left = 3;
            msec = -1;

            while (!is_success && !retrieved_remote_info && tries_left > 0)
            {
                if (this.exists_remotely == Utils.DataUtils.TriStateBool.DontKnow)
                    this.CheckRemoteExistenceAndGetSize();

                if (this.exists_remotely == Utils.DataUtils.TriStateBool.Yes)
                {
                    // -- Calculte reasonably acceptable time to calculate MD5 for the file --
                    retrieved_remote_info = true;
                    msec = 2 * (int)(0.00173084 * this.remote_size_bytes + 1000.0);
                }
                else if (this.exists_remotely == Utils.DataUtils.TriStateBool.No)
                {
                    is_success = true;
                }

                --tries_left;
            }
            return retrieved_remote_info;
        }


        /// <summary>
        /// Chains the timeout estimate, the MD5 transaction and the reply type check. The first
        /// failure short-circuits the rest and leaves the cached values unchanged.
        /// </summary>
        internal bool GetRemoteMd5AndSize()
        {
            bool is_success = false;
            int cmd_timeout_ms;
            Smp2Commands.Reply answ = null;
            Smp2Commands.ReplyFileMd5 answ_filemd5;

            if (     GetMD5CalculationTimeMsec(out cmd_timeout_ms) 
                 && _comms.DoTransactionBlocking(new Smp2Commands.CommandFileMd5(this.remote_path, cmd_timeout_ms), ref answ)
                 && answ.GetTypedResult<Smp2Commands.ReplyFileMd5>(out answ_filemd5))
            {
                this.ProcessResponse(answ_filemd5);
                is_success = true;
            }

            return is_success;
        }
        #endregion Methods
    }// ...DataFile
}//...Smp
