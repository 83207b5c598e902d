/*
 * Caches the device's identity and system data and sends system-level commands such as lock,
 * reset, nap and time queries. The cached data covers serials, model, firmware and hardware
 * versions, EEPROM data and input buffer size. Cached fields are cleared by DiscardSystemData
 * before any request that may change them. They are refilled only when a system-info reply is
 * parsed, which also sets info_is_valid. The constructor and every connection state change start
 * such a read. RebootNonBlocking and RebootBlocking choose between a nap and a full reset from the
 * cached firmware version, so they depend on that read having completed.
 */
using System;

namespace Smp
{
    public class Sys : SmpComponent
    {
        #region Const & Read-Only

        /// <summary>
        /// The pattern is not anchored, so it matches anywhere in the string;
        /// device_serial_is_valid adds the length check.
        /// </summary>
        protected const string _DEV_SERIAL_PATTERN = "[0-9]{2}[a-zA-Z]{2}[0-9]{4}";
        #endregion Const & Read-Only


        #region Static

        #endregion Static


        #region Instance

        #region Instance Variables

        protected Firmware.FwVersionNumber _fw_version = new Firmware.FwVersionNumber(0, 0, 0, ' ');
        protected string _model_id = string.Empty;
        protected string _uc_serial = string.Empty;
        protected string _device_serial = string.Empty;
        protected string _eeprom_creation_date = string.Empty;
        protected bool _info_is_valid = false;
        protected Int32 _comms_in_buff_size = -1;
        protected Int32 _eeprom_data_version = -1;
        protected Int32 _hw_version = -1;

        protected Licenses _licenses = null;

        #endregion Instance Variables


        #region Instance Properties


        public bool info_is_valid { get { return _info_is_valid; } }


        public string eeprom_creation_date { get { return _eeprom_creation_date; } }


        #region Properties - Device serial

        public string device_serial { get { return _device_serial; } }


        /// <summary>
        /// An eight-character match plus a total length of 8 means the whole string fits.
        /// "12AB3456" passes, "X12AB3456" fails on length, and "12AB345" fails the pattern.
        /// </summary>
        public bool device_serial_is_valid
        {
            get
            {
                if (System.Text.RegularExpressions.Regex.Match
                    (
                        device_serial, 
                        _DEV_SERIAL_PATTERN, 
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase
                    ).Success
                    && device_serial.Length == 8)
                {
                    return true;
                }
                return false;
            }
        }

        #endregion Properties - Device serial


        public Int32 eeprom_data_version { get { return _eeprom_data_version; } }

        public Firmware.FwVersionNumber fw_version { get { return _fw_version; } }

        public string model_id { get { return _model_id; } }

        public string ucontroller_serial { get { return _uc_serial; } }


        /// <summary>
        /// Values of zero or below, including the -1 set while data is discarded, fall back to the
        /// configured default size.
        /// </summary>
        public Int32 comms_in_buff_size 
        { 
            get 
            {
                if (_comms_in_buff_size <= 0)
                {
                    return Smp.Properties.Settings.Default.DEVICE_DEFAULT_IN_BUFF_SIZE;
                }
                else
                {
                    return _comms_in_buff_size; 
                }
            } 
        }

        public Int32 hw_version { get { return _hw_version; } }

        /// <summary>
        /// Only positive values count; -1 marks the version as not yet read.
        /// </summary>
        public bool hw_version_is_valid { get { return hw_version > 0; } }


        public Licenses licenses { get { return _licenses; } }
        #endregion Instance Properties


        #region Instance Constructors & Destructors
        /// <summary>
        /// The info request is queued before the licenses object exists and before the connection
        /// handler is attached.
        /// </summary>
        internal Sys(Communications comms)
            : base(comms)
        {
            //
            // Initialize first.
            //
            GetSystemInfo();

            _licenses = new Licenses(comms);
            //
            // Connect to comms.
            //
            _comms.OnConnectionStateChanged += new EventHandler<ConnectionEventArgs>(my_comms_OnConnectionStateChanged);
        }
        #endregion

        #region Instance Methods

        #region Setter methods


        /// <summary>
        /// Blocking, and the reply is not inspected, so the caller cannot tell whether the lock
        /// took effect.
        /// </summary>
        public void Lock()
        {
            DeviceOperation op = new DeviceOperation(new Smp2Commands.CommandLockDevice(true), _comms);
            op.RunBlocking();
        }


        public void Unlock()
        {
            DeviceOperation op = new DeviceOperation(new Smp2Commands.CommandLockDevice(false), _comms);
            op.RunBlocking();

        }


        /// <summary>
        /// Completion only raises the update event; cached info is not cleared here.
        /// </summary>
        public void SysReset()
        {
            RunOperationNonBlocking(new Smp2Commands.CommandSystemReset(), op_OnResetComplete);
        }

        /// <summary>
        /// On success only the serial is replaced and info_is_valid is set, without re-reading the
        /// other fields.
        /// </summary>
        public void SetDeviceSerial(string new_serial, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate)
        {
            RunOperationNonBlocking(new Smp2Commands.CommandSetDeviceSerial(new_serial), op_onSetDeviceSerialOperationComplete, on_complete_user_delegate);
        }


        /// <summary>
        /// Cached data is cleared first and re-read once the reset completes, whether or not it
        /// succeeded.
        /// </summary>
        public void ResetEeprom(EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null)
        {
            DiscardSystemData();

            RunOperationNonBlocking(new Smp2Commands.CommandResetEeprom(), op_OnResetEepromComplete, on_complete_user_delegate);
        }


        /// <summary>
        /// Follows the same clear-then-reload sequence as ResetEeprom, reloading after the hardware
        /// version command completes.
        /// </summary>
        public void SetHardwareVersion(Int32 hw_version, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate)
        {
            DiscardSystemData();

            RunOperationNonBlocking(new Smp2Commands.CommandSetHwVersion(hw_version), op_OnSetHwVersionOperationComplete, on_complete_user_delegate);
        }


        // Useful both after a reconnect & for initialization.
        public void GetSystemInfo(EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null)
        {
            // Cached data stays invalid from here until the reply is parsed, so a reboot requested
            // in that window falls back to SysReset.
            DiscardSystemData();

            RunOperationNonBlocking(new Smp2Commands.CommandInfoSystem(), op_OnGetSysInfoOperationComplete, on_complete_user_delegate);
        }

        #endregion Setter methods



        #region Restart & Nap


        public bool WaitForRestartBlocking(int timeout_sec)
        {
            SystemRestartWaiter srw = new SystemRestartWaiter(this._comms, this);
            return srw.WaitBlocking(timeout_sec);
        }


        public void TakeNapNonBlocking(int nap_length_s)
        {
            Smp2Commands.Command nap_cmd = new Smp2Commands.CommandTakeNap(nap_length_s);
            RunOperationNonBlocking(nap_cmd);
        }


        /// <summary>
        /// Tries to determine if it can reboot milder, or if it ought to give the device a boot (full reset)
        /// and act accordingly on a best-effort basis.
        /// </summary>
        public void RebootNonBlocking()
        {
            // Uses the cached firmware version; when info is invalid or the version is below
            // FW_VERSION_NAP_REBOOT, a full reset is used.
            if (this.info_is_valid && this.fw_version >= Smp2Specs.FW_VERSION_NAP_REBOOT)
            {
                // -- Use the mild restart (nap) approach --.
                TakeNapNonBlocking(5);                
            }
            else
            {
                // -- Give the device a boot --
                SysReset();
            }
        }


        /// <summary>
        /// First tries to determine if it can reboot milder, or if it ought to give the device a boot (full reset).
        /// Then acts and waits for connection to restore for a reasonably acceptable time.
        /// </summary>
        public bool RebootBlocking()
        {
            int nap_time_sec = 5;

            if (this.info_is_valid && this.fw_version >= Smp2Specs.FW_VERSION_NAP_REBOOT)
            {
                TakeNapNonBlocking(nap_time_sec);
            }
            else
            {
                SysReset();
            }

            // Waits the nap length plus 30 seconds, 35 in all, whichever restart path was taken.
            return WaitForRestartBlocking(nap_time_sec + 30);
        }

        #endregion Restart & Nap


        #region The rest of Device commands (not grouped)

        /// <summary>
        /// The reply's local_time must match "yyyy-MM-dd HH:mm:ss" exactly in the invariant
        /// culture. A failed transaction, a wrong reply type or a parse failure returns false, with
        /// device_time at DateTime.MinValue.
        /// </summary>
        public bool GetDeviceTime(out DateTime device_time, Int32 timeout_ms = 2000)
        {
            bool is_success = false;
            Smp2Commands.Reply answ = null;
            Smp2Commands.ReplyGetTime answ_get_time;
            const string time_format = "yyyy-MM-dd HH:mm:ss";

            device_time = DateTime.MinValue;

            if (    _comms.DoTransactionBlocking(new Smp2Commands.CommandGetTime(timeout_ms), ref answ)
                 && answ.GetTypedResult<Smp2Commands.ReplyGetTime>(out answ_get_time)
                 && DateTime.TryParseExact(answ_get_time.local_time, time_format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out device_time))
            {
                is_success = true;
            }

            return is_success;
        }

        /// <summary>
        /// Returns the device's echoed text without comparing it to msg.
        /// </summary>
        public bool Echo(string msg, out string received_echo)
        {
            bool is_success = false;
            Smp2Commands.Reply answ = null;
            received_echo = string.Empty;
            Smp2Commands.ReplyEcho answ_echo;

            if (   _comms.DoTransactionBlocking(new Smp2Commands.CommandEcho(msg), ref answ)
                && answ.GetTypedResult<Smp2Commands.ReplyEcho>(out answ_echo))
            {
                received_echo = answ_echo.echoed_msg;
                is_success = true;
            }
            return is_success;
        }
        #endregion The rest of Device commands (not grouped)

        #endregion Instance Methods


        #region Instance Private Event Handlers

        /// <summary>
        /// Runs on every status, including Disconnected, so cached info becomes invalid as soon as
        /// the link drops.
        /// </summary>
        private void my_comms_OnConnectionStateChanged(object sender, ConnectionEventArgs event_args)
        {
            GetSystemInfo();
        }

        #endregion Instance Private Event Handlers


        #region Instance Private Helpers

        /// <summary>
        /// Restores every cached field to its unread value; licenses are not touched.
        /// </summary>
        private void DiscardSystemData()
        {
            _info_is_valid = false;
            _fw_version = new Firmware.FwVersionNumber(0, 0, 0, ' ');
            _model_id = string.Empty;
            _uc_serial = string.Empty;
            _device_serial = string.Empty;
            _eeprom_creation_date = string.Empty;
            _hw_version = -1;
            _eeprom_data_version = -1;
            _comms_in_buff_size = -1;
        }

        #endregion Instance Private Helpers


        #region Instance Private Asynchronous Event Handlers

        private void op_onSetDeviceSerialOperationComplete(object sender, DeviceOperationEventArgs event_args)
        {
            Smp2Commands.ReplySetDeviceSerial ans;
            if (event_args.answer.GetTypedResult<Smp2Commands.ReplySetDeviceSerial>(out ans))
            {
                _device_serial = ans.device_serial;
                _info_is_valid = true;
            }

            this.RaiseDataUpdatedEvent();
        }

        /// <summary>
        /// If reading any field throws, such as while building the firmware version, fields already
        /// assigned keep their new values. info_is_valid then stays false and the problem is
        /// reported. The update event is raised whether or not the reply was usable.
        /// </summary>
        private void op_OnGetSysInfoOperationComplete (object sender, DeviceOperationEventArgs event_args)
        {
            Smp2Commands.ReplyInfoSystem ans;
            if (event_args.answer.GetTypedResult<Smp2Commands.ReplyInfoSystem>(out ans))
            {
                try
                {
                    _device_serial = ans.device_serial;
                    _eeprom_data_version = ans.eeprom_data_version;
                    _model_id = ans.device_model;
                    _uc_serial = ans.ucontroller_serial;
                    _comms_in_buff_size = ans.comm_buffer_size;
                    _eeprom_creation_date = ans.eeprom_creation_date;
                    _hw_version = ans.hw_version;
                    _fw_version = new Firmware.FwVersionNumber(ans.firmware_version);
                    _info_is_valid = true;
                }
                catch (Exception ex)
                {
                    Utils.ExceptionUtils.ReportProblem(ex);
                }
            }

            this.RaiseDataUpdatedEvent();
        }

        private void op_OnResetComplete(object sender, DeviceOperationEventArgs event_args)
        {
            this.RaiseDataUpdatedEvent();
        }

        /// <summary>
        /// Reloads system info whatever the outcome of the command.
        /// </summary>
        private void op_OnSetHwVersionOperationComplete(object sender, DeviceOperationEventArgs event_args)
        {
            GetSystemInfo();
        }

        private void op_OnResetEepromComplete(object sender, DeviceOperationEventArgs event_args)
        {
            GetSystemInfo();
        }
        #endregion Instance Private Asynchronous Event Handlers

        #endregion Instance

    }
}
