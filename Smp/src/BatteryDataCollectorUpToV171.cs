using Firmware;
using System;
using System.ComponentModel;
using System.Data;

namespace Smp
{
    /**
     * Try to reload the latest data from the database.  This should only
     * work with firmware up to v17.1.
     */
    internal class BatteryDataCollectorUpToV171 : BatteryDataCollector
    {
        public BatteryDataCollectorUpToV171(Communications comms, Database database) : base(comms, database) { }

        /// <summary>
        /// Only one load runs at a time. A call made while the worker is busy is dropped, not
        /// queued, because RunWorkerAsync throws when the worker is already running.
        /// </summary>
        internal override void UpdateData()
        {
            // Invoke the background worker to collect charge updates from the device database.
            if (!_bck_data_updater.IsBusy)
            {
                _bck_data_updater.RunWorkerAsync();
            }
        }


        internal override bool AcceptsDeviceVersion(FwVersionNumber version)
        {
            // This is an inclusive upper bound. The v17.2 collector takes versions from 0.17.2
            // upward.
            return version <= new FwVersionNumber(0, 17, 1, ' ');
        }

        /**
         * Background worker to collect the latest battery information from the
         * device database.  This does not require the device to be powered or
         * connected.
         */
        protected override void BckLoadBatteryInfo(object sender, DoWorkEventArgs e)
        {
            DataTable results = null;

            bool updated_stats = false;
            bool updated_charge_mah = false;
            bool updated_monitor_mah = false;
            bool updated_charge_from_volt_mah = false;
            bool updated_plugged_state = false;
            int stat_station_count = 0;
            DateTime stat_last_plug_utc = DateTime.MinValue;
            int stat_accumulated_charge_mah = 0;
            DateTime stat_last_charge_utc = DateTime.MinValue;

            /* Extract all stats from the device database. */
            updated_stats = GetStatsInfo(out stat_station_count, out stat_accumulated_charge_mah,
                                         out stat_last_charge_utc, out stat_last_plug_utc);

            /* Get battery info, using the latest from the database. */
            int est_capacity_mAh = 0;
            int charge_mAh = 0;
            bool plugged_mode = false;

            int trust_charge = 0;
            int temp_plugged_state = 0;
            Physics.Voltage latest_voltage = new Physics.Voltage(0, Physics.Voltage.Unit.MilliVolt);

            // Only the newest ChargeInfo row is read. If the query fails, every charge flag stays
            // false and the event depends on the stats alone.
            if (_database.RunQueryBlocking(
                "SELECT est_capacity_mAh,trusted_charge,monitor_mAh,charge_from_volt,"
                + "is_plugged,unix_time,voltage_mV"
                + " FROM ChargeInfo ORDER BY unix_time DESC LIMIT 1"
                , ref results, 3000))
            {
                // Any exception here is swallowed, for example a column that is not a string.
                // Values parsed before it keep their flags.
                try
                {
                    if (results.Rows.Count > 0)
                    {
                        updated_charge_mah = Int32.TryParse((String)results.Rows[0]["est_capacity_mAh"], out est_capacity_mAh);
                        if (Int32.TryParse((String)results.Rows[0]["trusted_charge"], out trust_charge))
                        {
                            // Zero selects monitor_mAh and any other value selects
                            // charge_from_volt. If trusted_charge does not parse, the charge stays
                            // 0 and neither flag is set.
                            if (trust_charge == 0)
                            {
                                updated_monitor_mah = Int32.TryParse((String)results.Rows[0]["monitor_mAh"], out charge_mAh);
                            }
                            else
                            {
                                updated_charge_from_volt_mah = Int32.TryParse((String)results.Rows[0]["charge_from_volt"], out charge_mAh);
                            }
                        }
                        // A value that does not parse leaves temp_plugged_state at 0, so the
                        // device reads as unplugged.
                        updated_plugged_state = Int32.TryParse((String)results.Rows[0]["is_plugged"], out temp_plugged_state);
                        if (temp_plugged_state != 0)
                        {
                            plugged_mode = true;
                        }
                        int voltage_mv;
                        // Voltage sets no flag, so a missing value is reported as 0 mV rather than
                        // suppressing the event.
                        if (!Int32.TryParse((String)results.Rows[0]["voltage_mV"], out voltage_mv))
                        {
                            voltage_mv = 0;
                        }
                        latest_voltage = new Physics.Voltage(voltage_mv, Physics.Voltage.Unit.MilliVolt);
                    }
                }
                catch { }
            }

            // One successful source is enough to raise the event. Fields from the other sources go
            // out with their defaults, and both temperature values are always 0.
            if (updated_stats || updated_charge_mah || updated_monitor_mah || updated_charge_from_volt_mah || updated_plugged_state)
            {
                /* Notify listener that battery information has been processed. 
                 * 
                 * The data reported is not 100% accurate (sometimes voltage is missing,
                 * sometimes temperature).  The new location for battery information should
                 * be normalized so that all these fields can be added.  For now, all
                 * the available information has been moved to a newer
                 * BatteryDataCollector class.
                 */
                RaiseDataReceivedEvent(new BatteryDataUpdatedEventArgs(
                            est_capacity_mAh,
                            stat_station_count, stat_accumulated_charge_mah,
                            stat_last_plug_utc, stat_last_charge_utc, /* stat stuff */
                            plugged_mode, charge_mAh, latest_voltage,
                            0f, 0
                        ));
            }
        }

    }
}
