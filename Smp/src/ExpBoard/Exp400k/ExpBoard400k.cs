/*
 * Extends the base board's polling with a firmware version query and an update gate for the board
 * model driven by these command classes. When a data read completes, the base fields are refreshed
 * and, if the board is present, the version is fetched synchronously before listeners are
 * notified. The update gate follows the main device's data events, and the updater object is
 * created lazily and shares this board's links.
 */
using System;

namespace Smp.ExpBoard.Exp400k
{
    public class ExpBoard400k : ExpansionBoard
    {
        private ExpBoard400kUpdater _updater;
        /// <summary>
        /// Recomputed by SetUpdatability on every main-device data update. Never set directly
        /// elsewhere.
        /// </summary>
        private bool _can_be_updated;
        private Sys _system;

        public Firmware.FwVersionNumber version { get { return _version; } }

        /// <summary>
        /// The updater is created lazily on first access and then reused.
        /// </summary>
        public ExpBoardUpdater updater { get { if (this._updater == null) this._updater = new ExpBoard400kUpdater(this); return this._updater; } }
        public bool can_be_updated { get { return _can_be_updated; } }
        /// <summary>
        /// 0.0.0 stands for an unknown version. DiscardExp400kData restores it at the start of each
        /// data read.
        /// </summary>
        private Firmware.FwVersionNumber _version = new Firmware.FwVersionNumber(0, 0, 0, ' ');

        internal ExpBoard400k(Sys system, Communications comms, Disk disk)
            : base(comms, disk)
        {
            this._system = system;
            // The subscription keeps can_be_updated in step with later main-device firmware or
            // info changes. The first computation runs at once below.
            this._system.OnDataUpdated += new Action<object>(_system_OnDataUpdated);
            SetUpdatability();
        }

        /// <summary>
        /// Blocks for up to timeout_msec. Returns false with result -1 when the board is absent,
        /// the operation fails, or the reply is not a temperature-alert reply.
        /// </summary>
        public bool GetTemperatureAlarmBlocking(out int result, int timeout_msec= 2000)
        {
            Smp2Commands.ReplyExp400kGetTemperatureAlert reply;
            DeviceOperationEventArgs op_result;
            bool success= false;
            
            result = -1;
            if (this._is_present)
            {
                op_result = new DeviceOperation(new Smp2Commands.CommandExp400kGetTemperatureAlert(timeout_msec), _comms).RunBlocking();
                if (op_result.is_success)
                {
                    if (op_result.answer.GetTypedResult<Smp2Commands.ReplyExp400kGetTemperatureAlert>(out reply))
                    {
                        result = reply.temperature_alarm_pin;
                        success = true;
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// When the board is not present, no command is sent and on_complete_user_delegate is never
        /// called.
        /// </summary>
        public void SetProbeWP10Filter(ProbeSpecs.WP10_common.Filter filter, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null, int timeout_msec = 2000)
        {
            if (this._is_present)
            {
                this.RunOperationNonBlocking(new Smp2Commands.CommandExp400kSetProbeFilter(filter, timeout_msec), null, on_complete_user_delegate);
            }
        }

        public void SetProbeWP10Span(ProbeSpecs.Probes.Span span, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null, int timeout_msec = 2000)
        {
            if (this._is_present)
            {
                this.RunOperationNonBlocking(new Smp2Commands.CommandExp400kSetProbeSpan(span, timeout_msec), null, on_complete_user_delegate);
            }
        }

        /// <summary>
        /// Unlike the setters above, this sends whether or not the board is present, always with a
        /// fixed 2000 ms timeout.
        /// </summary>
        public void RecalculateGain(EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null)
        {
            this.RunOperationNonBlocking(new Smp2Commands.CommandExp400kRecalculateGain(2000), null, on_complete_user_delegate);
        }

        protected override void op_ExpBoardkGetDataComplete(object sender, DeviceOperationEventArgs event_args)
        {
            Smp2Commands.ReplyExp400kGetFwVersion answer;
            Smp2Commands.ReplyGetExpansionBoardData reply;
            string fw_version;

            // Also resets the version, so an absent board or a failed version query reports 0.0.0.
            this.DiscardExp400kData();

            if (event_args.answer.GetTypedResult<Smp2Commands.ReplyGetExpansionBoardData>(out reply))
            {
                this._is_present = reply.is_present;
                this._is_hibernating = reply.is_hibernating;
                this._is_powered = reply.is_powered;
                this._baudrate = reply.baudrate;

                // The firmware version is fetched synchronously inside the completion handler, and
                // only when the board is present.
                if (this._is_present)
                {
                    // If the answer is not a version reply, the version stays at the 0.0.0 set by
                    // the discard above.
                    if (new DeviceOperation(new Smp2Commands.CommandExp400kGetFwVersion(2000), _comms).RunBlocking().answer.GetTypedResult<Smp2Commands.ReplyExp400kGetFwVersion>(out answer))
                    {
                        fw_version = answer.version;
                        // Only the first 4 characters are used, with 'v' replaced by '.'. Shorter
                        // strings give version 0.0.0.
                        if (fw_version.Length >= 4)
                        {
                            // For example, "1v02x" is cut to "1v02" and becomes "1.02" before
                            // parsing.
                            fw_version = fw_version.Substring(0, 4).Replace("v", ".");
                            _version = new Firmware.FwVersionNumber(fw_version);
                        }
                        else
                            _version = new Firmware.FwVersionNumber(0, 0, 0, ' ');
                    }
                }
                // Data is marked valid and polling resumes even when the version query failed,
                // since only the base reply decides success.
                this._data_is_valid = true;
                this._update_timer.Enabled = true;
            }
            // Raised after every read, successful or not, so listeners also see the board drop to
            // absent.
            this.RaiseDataUpdatedEvent();
        }

        private void DiscardExp400kData()
        {
            this.DiscardExpBoardData();
            this._version = new Firmware.FwVersionNumber(0, 0, 0, ' ');
        }

        private void _system_OnDataUpdated(object sender)
        {
            // Runs on the main device's event, so listeners may be notified from that thread.
            this.SetUpdatability();
        }

        private void SetUpdatability()
        {
            // Updates are allowed only when the main device's info is valid and its firmware is at
            // least FEATURE_EXPANSION_BOARD_UPDATABLE. Listeners are notified only when this flag
            // changes.
            bool new_value = (this._system.info_is_valid) && (this._system.fw_version >= Smp2Specs.FEATURE_EXPANSION_BOARD_UPDATABLE);
            // On the constructor's first call the flag is still false, so an event is raised only
            // if updates are already allowed.
            if (new_value != this._can_be_updated)
            {
                this._can_be_updated = new_value;
                this.RaiseDataUpdatedEvent();
            }
        }
    }
}
