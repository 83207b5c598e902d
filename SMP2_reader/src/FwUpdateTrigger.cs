/*
 * Watches the device connection and, once the device reports valid system and expansion data,
 * compares the main board and expansion board firmware with the minimum versions held in
 * application settings. A single-shot two-second timer runs the check, and it re-arms itself while
 * the device is not ready, so the check polls until it can decide. When an update is needed,
 * StartUpdateIfAccepted offers it once per device serial. If the user accepts, it raises
 * StartUpdateMaiboard or StartUpdateExpBoard. Both serial lists live only as long as this
 * instance.
 */
using System;
using System.Collections.Generic;
using Firmware;
using System.Timers;
using Smp;
using Utils;
using System.Windows.Forms;
using ProbeSpecs;

namespace SMP2_reader
{
    class FwUpdateTrigger
    {
        private SMP2 _smp;
        private System.Timers.Timer timerCheckUpdate;
        /// <summary>
        /// Serials whose owner accepted an update; later checks for these raise the update event
        /// without asking again.
        /// </summary>
        private List<string> _device_serials_accepted;
        /// <summary>
        /// Serials that were already offered an update, accepted or not; a rejected device is never
        /// asked again by this instance.
        /// </summary>
        private List<string> _device_serials_proposed;

        internal event System.Action StartUpdateMaiboard;
        internal event System.Action StartUpdateExpBoard;

        public FwUpdateTrigger(SMP2 smp)
        {
            _smp = smp;
            _device_serials_accepted = new List<string>();
            _device_serials_proposed = new List<string>();
            timerCheckUpdate = new System.Timers.Timer();
            timerCheckUpdate.Elapsed += new ElapsedEventHandler(timerCheckUpdate_Elapsed);
            timerCheckUpdate.Interval = 2000;
            timerCheckUpdate.Enabled = false;
            timerCheckUpdate.AutoReset = false; //Stops timer after first tick.

            // A connection raises this handler, which restarts the countdown. If already connected
            // at construction, the timer is started directly below.
            _smp.comms.OnConnectionStateChanged += comms_OnConnectionStateChanged;

            if (_smp.comms.is_connected)
            {
                timerCheckUpdate.Start();
            }
        }


        ~FwUpdateTrigger()
        {
            timerCheckUpdate.Enabled = false;
        }


        /// <summary>
        /// Runs on a timer thread. The main board is checked first. The expansion board is
        /// considered only when the main board is current and the license is Asonic_280 or
        /// Asonic_517, so at most one update event is raised per check.
        /// </summary>
        private void checkUpdateNeeded()
        {
            ProbeSpecs.Probes.ProbeLicenseType asonic_license = _smp.system.licenses.probe_license_type;
            FwVersionNumber required_main_fw = new FwVersionNumber(Properties.Settings.Default.lastFirmware);
            FwVersionNumber required_exp_fw = new FwVersionNumber(Properties.Settings.Default.lastExpBoardFirmware);

            // Missing connection, invalid data, an update already running, or a Manual license all
            // defer the decision.
            if (
                    (!_smp.comms.is_connected) 
                    || 
                    (!_smp.system.info_is_valid) 
                    || 
                    (!_smp.expansion_400k.data_is_valid) 
                    || 
                    _smp.firmware_update_running 
                    ||
                    _smp.expansion_400k.updater.is_working
                    ||
                    _smp.system.licenses.probe_license_type == ProbeSpecs.Probes.ProbeLicenseType.Manual
                )
            {
                // not ready, wait
                timerCheckUpdate.Start();
                // Restarting the single-shot timer here gives another check two seconds later.
                return;
            }

            // if current fw is lower than needed, update main board
            if (_smp.system.fw_version < required_main_fw)
            {
                DebugUtils.Trace("FwUpdateTrigger - Should update main board to {0} or newer", required_main_fw);
                // 30 and 10 are the minutes shown in the offer text as the time the update needs.
                StartUpdateIfAccepted(30, StartUpdateMaiboard);
                return;
            }

            if (asonic_license == ProbeSpecs.Probes.ProbeLicenseType.Asonic_280 ||
                asonic_license == ProbeSpecs.Probes.ProbeLicenseType.Asonic_517)
            {
                // exp board required                        
                if (_smp.expansion_400k.version < required_exp_fw)
                {
                    DebugUtils.Trace("FwUpdateTrigger - Should update expansion board board to {0} or newer", required_exp_fw);
                    StartUpdateIfAccepted(10, StartUpdateExpBoard);
                    return;
                }
            }

            DebugUtils.Trace("FwUpdateTrigger - Device up to date, fw {0} (+{1}) >= {2} (+{3})", _smp.system.fw_version, _smp.expansion_400k.version, required_main_fw, required_exp_fw);
        }


        /// <summary>
        /// Reloads the battery state and shows a reminder when a probe serial is present or no
        /// charger is plugged in; it only informs and does not stop the update.
        /// </summary>
        public void messageShowBatteryAndProbeWarningBeforeUpdate()
        {
            _smp.battery.LoadBatteryInfo();
            if (!string.IsNullOrEmpty(_smp.probe.serial) || !_smp.battery.is_plugged)
            {
                MessageBox.Show(new Form() { TopMost = true }, Properties.Resources.Please_connect_charger_and_disconnect_probe, Properties.Resources.InformationTitle);       
            }
        }


        #region Private

        private void comms_OnConnectionStateChanged(Object sender, ConnectionEventArgs e)
        {
            if (_smp.comms.is_connected)
            {
                // Stop followed by Start restarts the full two-second wait on each reconnect.
                timerCheckUpdate.Stop();
                timerCheckUpdate.Start();
            }
            else
            {
                timerCheckUpdate.Stop();
            }
        }

        /// <summary>
        /// The timer is stopped before checking, and checkUpdateNeeded decides whether it starts
        /// again.
        /// </summary>
        private void timerCheckUpdate_Elapsed(System.Object sender, System.Timers.ElapsedEventArgs e)
        {
            timerCheckUpdate.Stop();
            checkUpdateNeeded();
        }


        /// <summary>
        /// Requires a live connection and valid info so the serial compared is the current
        /// device's.
        /// </summary>
        private bool UpdateAlreadyAccepted()
        {
            return _smp.comms.is_connected && _smp.system.info_is_valid && _device_serials_accepted.Contains(_smp.system.device_serial);
        }


        private bool UpdateAlreadyOffered()
        {
            return _smp.comms.is_connected && _smp.system.info_is_valid && _device_serials_proposed.Contains(_smp.system.device_serial);
        }


        /// <summary>
        /// Returns true only when the event was raised. If the serial was accepted earlier, the
        /// event is raised straight away. If it was offered and rejected, nothing happens.
        /// Otherwise the serial is marked as offered and the user is asked.
        /// </summary>
        private bool StartUpdateIfAccepted(int time_required_minutes, System.Action event_to_raise)
        {
            bool result = false;

            if (_smp.system.info_is_valid)
            {
                if (UpdateAlreadyAccepted())
                {
                    DebugUtils.Trace("FwUpdateTrigger - User has already accepted updates for this device");
                }
                else
                {
                    if (UpdateAlreadyOffered())
                    {
                        DebugUtils.Trace("FwUpdateTrigger - A fw update has already been offered for this device. Won't ask again.");
                    }
                    else
                    {
                        // ask user to update
                        DebugUtils.Trace("FwUpdateTrigger - Offering the fw update to the user.");

                        if (!_device_serials_proposed.Contains(_smp.system.device_serial))
                        {
                            _device_serials_proposed.Add(_smp.system.device_serial);
                        }

                        // The user's answer is only recorded here; the event itself is raised by
                        // the acceptance check that follows.
                        if (DialogResult.OK == 
                            MessageBox.Show(
                                new Form() { TopMost = true },
                                String.Format(
                                    Properties.Resources.New_software_available, Properties.Settings.Default.SMP2) + Environment.NewLine +
                                String.Format(Properties.Resources.Do_you_want_to_update, time_required_minutes), 
                                Properties.Resources.InformationTitle,
                                MessageBoxButtons.OKCancel))
                        {
                            DebugUtils.Trace("FwUpdateTrigger - Fw update accepted by the user.");
                            _device_serials_accepted.Add(_smp.system.device_serial);
                            messageShowBatteryAndProbeWarningBeforeUpdate();
                        }
                        else
                        {
                          //  User rejected
                          DebugUtils.Trace("FwUpdateTrigger - Fw update rejected by the user.");
                        }
                    }
                }

                // Also reached on the first acceptance, so the event fires in the same call the
                // user clicked OK.
                if (UpdateAlreadyAccepted())
                {
                    DebugUtils.Trace("FwUpdateTrigger - Triggering new update");
                    event_to_raise.SafeInvoke();
                    result = true;
                }
            }

            return result;
        }

        #endregion

    }
}   
