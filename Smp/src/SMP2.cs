using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using FileSystem;
using Smp.ExpBoard.Exp400k;
using Smp2Commands;
using Utils;

namespace Smp
{
    /// <summary>
    /// One SMP2 meter: creates its components on one Communications link. comms comes first,
    /// because every component subscribes to it and sends its first request from its constructor;
    /// lcd comes last, because it reads this.comms and this.system.
    /// </summary>
    public class SMP2
    {
        /// <summary>
        /// Languages with a registration page on bravevik.com; any other falls back to "en".
        /// </summary>
        public static readonly string[] REGISTRATION_VALID_LANGUAGES = { "en" };

        public Communications comms { get; private set; }
        public Database user_data { get; private set; }
        public Sys system { get; private set; }
        public Config config { get; private set; }
        public Battery battery { get; private set; }
        public Probe probe { get; private set; }
        public Disk disk { get; private set; }
        public ExpBoard400k expansion_400k { get; private set; }
        public Keyboard keyboard { get; private set; }
        public LCD lcd { get; private set; }

        /// <summary>
        /// True from UpdateFirmware until the upload fails or is cancelled, or the burn has started.
        /// </summary>
        public bool firmware_update_running { get { return _firmware_update_running; } }
        private volatile bool _firmware_update_running = false;

        /// <summary>
        /// The firmware file is on the device and the device has started writing it.
        /// </summary>
        public event Action OnFirmwareBurnStarted;

        /// <param name="local_path">Local mirror folder for files copied from the device.</param>
        public SMP2(string local_path)
        {
            comms = new Communications();
            user_data = new Database(comms);
            system = new Sys(comms);
            config = new Config(comms, user_data);
            battery = new Battery(comms, user_data, system);
            probe = new Probe(comms, system, battery);
            disk = new Disk(comms, new LocalWatchedFolder(local_path), system);
            expansion_400k = new ExpBoard400k(system, comms, disk);
            keyboard = new Keyboard(comms);
            lcd = new LCD(this);
        }

        /// <summary>
        /// Uploads the firmware file (8.3 name) to the device root, then tells the device to
        /// install it. Returns false if the upload could not start (another upload is running).
        /// </summary>
        public bool UpdateFirmware(string local_hex_path, ProgressChangedEventHandler upload_progress, Disk.FileOpComplete on_upload_complete = null)
        {
            var callbacks = new List<Disk.FileOpComplete>();
            callbacks.Add(OnFirmwareUploaded);
            if (on_upload_complete != null)
            {
                callbacks.Add(on_upload_complete);
            }
            _firmware_update_running = true;
            _firmware_update_running = disk.PutFile(local_hex_path, Path.GetFileName(local_hex_path), callbacks, upload_progress);
            return _firmware_update_running;
        }

        private void OnFirmwareUploaded(object sender, FileOpCompleteEventArgs event_args)
        {
            Reply answer = null;
            if (!event_args.is_synchronized)
            {
                DebugUtils.Trace("SMP2 - Firmware upload failed or cancelled");
            }
            else if (comms.DoTransactionBlocking(new CommandUpdateFirmware(event_args.data_file.remote_path), ref answer) &&
                     answer != null && answer.is_result_reply)
            {
                DebugUtils.Trace("SMP2 - Firmware uploaded, device is writing it");
                _firmware_update_running = false;
                EventHandlerExtensions.SafeInvoke(OnFirmwareBurnStarted);
                return;
            }
            else
            {
                DebugUtils.Trace("SMP2 - Device did not accept the firmware file");
            }
            _firmware_update_running = false;
        }
    }
}
