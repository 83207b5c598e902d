using Firmware;
using System;
using System.ComponentModel;
using Smp2Commands;

namespace Smp
{
    /**
     * Starting with v17.2 the firmware supports REQ_GET_BATTERY_INFO, and we query
     * it for battery info instead of using the database.  No effort is made
     * to snoop the responses, because there is no kind of response injection
     * in the device's codebase, and the operation can be performed in a
     * single logical step.
     * 
     * The device information is utilized if the device treats charge management
     * with an "external controller."  Please refer to the documentation for
     * more information.
     */
    internal class BatteryDataCollectorFromV172 : BatteryDataCollector
    {
        public BatteryDataCollectorFromV172(Communications comms, Database database) : base(comms, database) { }

        /// <summary>
        /// A call made while the worker is busy is dropped, not queued.
        /// </summary>
        internal override void UpdateData()
        {
            // Invoke the background worker to collect charge updates from the device.
            if (!_bck_data_updater.IsBusy)
            {
                _bck_data_updater.RunWorkerAsync();
            }
        }


        internal override bool AcceptsDeviceVersion(FwVersionNumber version)
        {
            // This picks up right after the v17.1 collector's inclusive upper bound, so the two
            // ranges do not overlap.
            return version >= new FwVersionNumber(0, 17, 2, ' ');
        }
        
        protected override void BckLoadBatteryInfo(object sender, DoWorkEventArgs e)
        {
            ReplyGetBatteryInfo battery_info;
            int stat_station_count = 0;
            int stat_accumulated_charge_mah = 0;
            DateTime stat_last_charge_utc = DateTime.MinValue;
            DateTime stat_last_plug_utc = DateTime.MinValue;

            bool updated_stats = false;

            int est_capacity_mah = 0;
            int charge_mah = 0;
            bool plugged_state = false;
            float temperature_C = 0f;
            int fan_control_temperature_C = 0;
            Physics.Voltage bat_voltage = new Physics.Voltage(0, Physics.Voltage.Unit.MilliVolt);

            /* Extract all stats from the device database. */
            updated_stats = GetStatsInfo(out stat_station_count, out stat_accumulated_charge_mah,
                                     out stat_last_charge_utc, out stat_last_plug_utc);

            // This blocks the worker thread while the command runs. Unlike the database path, it
            // needs the device reachable through the communications link.
            DeviceOperationEventArgs op = new DeviceOperation(new CommandGetBatteryInfo(2000), _comms).RunBlocking();
            // Fields are copied only when a typed reply is obtained. Otherwise they keep their
            // zero defaults.
            if (op.answer.GetTypedResult(out battery_info))
            {
                plugged_state = battery_info.is_plugged;
                est_capacity_mah = battery_info.capacity_mAh;
                charge_mah = battery_info.charge_mAh;
                temperature_C = battery_info.temperature_C;
                fan_control_temperature_C = battery_info.fan_control_temperature_C;
                bat_voltage = battery_info.voltage;
            }

            // Both the stats and the device query must succeed. If either fails, no event is
            // raised at all, unlike the older collector, where any single source is enough.
            if (updated_stats && op.is_success)
            {
                /* Notify listener that battery information has been processed. 
                 * 
                 * The firmware is queried for all possible charge-related values,
                 * so voltage and temperature are reported along with the charge.
                 */
                RaiseDataReceivedEvent(new BatteryDataUpdatedEventArgs(
                            est_capacity_mah,
                            stat_station_count, stat_accumulated_charge_mah,
                            stat_last_plug_utc, stat_last_charge_utc, /* stat stuff */
                            plugged_state, charge_mah, bat_voltage,
                            temperature_C, fan_control_temperature_C
                        ));
            }
        }

    }
}
