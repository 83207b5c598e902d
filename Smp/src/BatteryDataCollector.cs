/*
 * Reads battery data from a device, picking the concrete collector by firmware version through
 * FromDeviceVersion. Each instance wires a cancellable BackgroundWorker to the subclass's
 * BckLoadBatteryInfo, and subclasses pass their results to listeners through
 * RaiseDataReceivedEvent. GetStatsInfo gives them full charge and discharge counts and times, read
 * from the StatsCount table of the shared Database. ResetBatteryDataBlocking sends a new-battery
 * command through the base component's RunOperationBlocking.
 */
using System;
using System.Data;
using System.ComponentModel;
using Firmware;
using Utils;
using Smp.Properties;
using Physics;
using Smp2Commands;

namespace Smp
{
    abstract class BatteryDataCollector
        : SmpComponent
    {
        public static BatteryDataCollector FromDeviceVersion(FwVersionNumber version, Communications comms, Database database)
        {
            // Versions at or below 0.17.1 with a blank suffix get the older collector; for
            // example, 0.17.2 falls through to the V172 collector.
            if (version <= new FwVersionNumber(0, 17, 1, ' '))
            {
                return new BatteryDataCollectorUpToV171(comms, database);
            }
            return new BatteryDataCollectorFromV172(comms, database);
        }

        protected Database _database;
        protected BackgroundWorker _bck_data_updater;
        public event EventHandler<BatteryDataUpdatedEventArgs> OnBatteryDataUpdated;


        protected BatteryDataCollector(Communications comms, Database database)
            : base(comms)
        {
            _database = database;
            _bck_data_updater = new BackgroundWorker();
            _bck_data_updater.WorkerSupportsCancellation = true;
            // DoWork is bound here, so the subclass's loader runs on the worker thread whenever
            // the worker is started.
            _bck_data_updater.DoWork += new DoWorkEventHandler(BckLoadBatteryInfo);
        }

        ~BatteryDataCollector()
        {
            // This only traces a worker that is still busy; nothing is cancelled here.
            if (_bck_data_updater != null && _bck_data_updater.IsBusy)
            {
                DebugUtils.Trace("BatteryDataCollector background worker STILL WORKING");
            }
        }

        /// <summary>
        /// Cause the cellphone to resets its battery info DB. This command
        /// will cause the version dependent battery query operation to
        /// return 'no data'.
        /// </summary>
        /// <param name="on_complete_user_delegate"></param>
        internal void ResetBatteryDataBlocking(EventHandler<DeviceOperationEventArgs> on_complete_user_delegate)
        {            
            RunOperationBlocking(new CommandNewBattery(3000), null, on_complete_user_delegate);
        }

        protected void RaiseDataReceivedEvent(BatteryDataUpdatedEventArgs e)
        {
            EventHandlerExtensions.SafeInvoke(OnBatteryDataUpdated, this, e);
        }

        internal abstract void UpdateData();

        internal abstract bool AcceptsDeviceVersion(FwVersionNumber version);

        protected abstract void BckLoadBatteryInfo(object sender, DoWorkEventArgs e);

        protected bool GetStatsInfo(out int num_full_charges, out int num_full_discharges, out DateTime last_full_charge, out DateTime last_full_discharge)
        {
            DataTable rs = null;
            bool ok = false;
            // Every output starts at zero or DateTime.MinValue, so callers get these defaults when
            // a query fails, returns no rows or holds text that does not parse.
            num_full_charges = 0;
            num_full_discharges = 0;
            last_full_charge = DateTime.MinValue;
            last_full_discharge = DateTime.MinValue;
            if (_database.RunQueryBlocking("SELECT amount, last_updated FROM StatsCount WHERE concept=\"low_battery_pow_off\" LIMIT 1",
                            ref rs, 3000))
            {
                ok = true;
                if (rs.Rows.Count > 0)
                {
                    try
                    {
                        // Power-offs caused by low battery are counted as full discharges; the
                        // string casts sit inside a try, so a column value that is not a string is
                        // swallowed and the default is kept.
                        int.TryParse((string)rs.Rows[0]["amount"], out num_full_discharges);
                        DateTime.TryParse((string)rs.Rows[0]["last_updated"], out last_full_discharge);
                    }
                    catch { }
                }
            }
            // The same DataTable variable is reused for this second query, which fills the
            // full-charge count and time.
            if (_database.RunQueryBlocking("SELECT amount, last_updated FROM StatsCount WHERE concept=\"battery_full_charge\" LIMIT 1",
                            ref rs, 3000))
            {
                ok &= ok;
                try
                {
                    if (rs.Rows.Count > 0)
                    {
                        int.TryParse((string)rs.Rows[0]["amount"], out num_full_charges);
                        DateTime.TryParse((string)rs.Rows[0]["last_updated"], out last_full_charge);
                    }
                }
                catch { }
            }
            return ok;
        }
    }

}
