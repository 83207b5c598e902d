using System;
using System.Timers;
using Physics;

namespace Smp
{
    /// <summary>
    /// Snapshot of one battery reading passed from the data collector to Battery. The parameterless
    /// constructor leaves info_is_valid false, so an empty instance reads as "no data" and the
    /// properties fall back to 0 or false.
    /// </summary>
    public class BatteryDataUpdatedEventArgs : EventArgs
    {
        public bool info_is_valid;
        public int capacity;
        public int num_full_charges;
        public int num_full_discharges;
        public DateTime last_full_discharge = DateTime.MinValue;
        public DateTime last_full_charge = DateTime.MinValue;
        public bool is_plugged;
        public int charge_mAh;
        public Voltage voltage = new Voltage(0.0, Voltage.Unit.V);
        public float temperature_C;
        public int fan_control_temperature_C;


        public BatteryDataUpdatedEventArgs()
        {
        }

        /// <summary>
        /// Only this constructor sets info_is_valid to true, so any args built from real readings
        /// are treated as valid.
        /// </summary>
        public BatteryDataUpdatedEventArgs(int new_capacity, int new_full_charges, int new_full_discharges, DateTime new_last_full_discharge, DateTime new_last_full_charge, bool new_is_plugged, int new_charge_mAh, Voltage new_voltage, float new_temperature_C,  int new_fan_control_temperature_C)
        {
            info_is_valid = true;
            capacity = new_capacity;
            num_full_charges = new_full_charges;
            num_full_discharges = new_full_discharges;
            last_full_discharge = new_last_full_discharge;
            last_full_charge = new_last_full_charge;
            is_plugged = new_is_plugged;
            charge_mAh = new_charge_mAh;
            voltage = new_voltage;
            temperature_C = new_temperature_C;
            fan_control_temperature_C = new_fan_control_temperature_C;
        }
    }

    /// <summary>
    /// Keeps the latest battery readings and refreshes them on a timer while connected, when system
    /// info changes, and when the connection state changes. Most getters return 0 or false while
    /// info_is_valid is false, rather than the stale stored value.
    /// </summary>
    public class Battery : SmpComponent
    {
        public const int MIN_CHARGE_TO_PERFORM_CURRENT_CALCULATIONS_mAh = 101; 
        protected int _capacity;
        protected DateTime _capacity_update_time;
        protected int _charge;
        protected DateTime _charge_update_time;
        protected Database _database;
        protected bool _has_been_measured;
        protected bool _is_plugged;
        protected bool _info_is_valid;
        protected DateTime _last_full_discharge;
        protected DateTime _last_full_charge;
        protected int _num_full_charges;
        protected int _num_full_discharges;
        protected Sys _system;
        protected Voltage _voltage;
        protected float _temperature_C;
        private System.Timers.Timer _data_updater_timer;
        protected int _poll_interval_secs = 10;
        BatteryDataCollector _data_collector;
        private int _fan_control_temperature_C;

        public int poll_interval_sec
        {
            get
            {
                return _poll_interval_secs;
            }
            set
            {
                // Zero, negative or unchanged values are ignored, which keeps the timer interval
                // positive. Seconds are converted to the milliseconds the timer expects, so 10
                // becomes 10000.
                if (value > 0 && value != _poll_interval_secs)
                {
                    _poll_interval_secs = value;
                    _data_updater_timer.Interval = _poll_interval_secs * 1000;
                    RaiseDataUpdatedEvent();
                }
            }
        }
        
        public bool info_is_valid
        {
            get
            {
                return _info_is_valid;
            }
        }

        /// <summary>
        /// Returns the number of full charges measured since the last capacity calibration, or 0 if no valid information
        /// was available.
        /// </summary>
        public int num_full_charges
        {
            get
            {
                int ret_val = 0;
                if (info_is_valid)
                {
                    ret_val = _num_full_charges;
                }
                return ret_val;
            }
        }

        /// <summary>
        /// Returns the number of full discharges measured since the last capacity calibration, or 0 if no valid info
        /// was available.
        /// </summary>
        public int num_full_discharges
        {
            get
            {
                int ret_val = 0;
                if (info_is_valid)
                {
                    ret_val = _num_full_discharges;
                }
                return ret_val;
            }
        }
        
        /// <summary>
        /// Gets or sets the flag that indicates if external power is connected to the battery (charging) or not
        /// </summary>
        public bool is_plugged
        {
            get
            {
                bool ret_val;
                if (info_is_valid)
                {
                    ret_val = _is_plugged; 
                }
                else
                {
                    ret_val = false;
                }
                return ret_val;            
            }
            protected set
            {
                _is_plugged = value;
            }
        }
        
        /// <summary>
        /// returns the battery capacity in mAh, or 0 if it could not be read
        /// </summary>
        public int capacity
        {
            get
            {
                int ret_val = 0;
                if(info_is_valid)
                {
                    ret_val = _capacity;
                }
                return ret_val;
            }
            protected set
            {
                _capacity = value; 
                _capacity_update_time = DateTime.Now;
            }
        }

        /// <summary>
        /// Returns the ammount of electrical load present in the battery in mAh, or 0 if the data could not be read
        /// </summary>
        public int charge
        {
            get
            {
                int ret_val = 0; 
                if(info_is_valid)
                {
                    ret_val = _charge;
                }            
                return ret_val; 
            }
            protected set
            {
                _charge = value; 
                _charge_update_time = DateTime.Now;
            }
        }

        /// <summary>
        /// Returns true if the battery capacity is valid and the number of full charges and full discharges
        /// measured is greater than 0. Returns false in any other case
        /// </summary>
        public bool capacity_has_been_measured
        {
            get
            {
                bool ret_val;
                if (info_is_valid)
                {
                    // Both counts must be non-zero: one full charge without a full discharge does
                    // not count as a measured capacity.
                    ret_val = num_full_charges > 0 && num_full_discharges > 0;
                }
                else
                {
                    ret_val = false;
                }
                return ret_val;
            }
        }

        /// <summary>
        /// Returns the time at which the capacity was updated the last time (the last time the battery 
        /// capacity was fully calculated)
        /// </summary>
        public DateTime capacity_update_time
        {
            get
            {
                return _capacity_update_time;
            }
        }

        /// <summary>
        /// Returns the time at which the time left was calculated the last time (meaning, the last time 
        /// the battery charge was updated)
        /// </summary>
        public DateTime charge_update_time
        {
            get
            {
                return _charge_update_time;
            }
        }
        
        /// <summary>
        /// Returns the battery voltage
        /// </summary>
        public Voltage voltage
        {
            get
            {
                return _voltage;
            }
        }
        
        /// <summary>
        /// Gets the battery temperature in Celcius degrees
        /// </summary>
        public float temperature_C
        {
            get
            {
                return _temperature_C;
            }
        }
        
        /// <summary>
        /// Gets the temperature in Celcius degrees at which the fan will start 
        /// activating to cool-down the datalogger.
        /// </summary>
        public int fan_control_temperature_C
        {
            get
            {
                return _fan_control_temperature_C;
            }
        }

        /// <summary>
        /// Gets the date/time at which the last time the battery voltage went below the low-voltage
        /// threshold
        /// </summary>
        public DateTime last_full_discharge
        {
            get
            {
                return _last_full_discharge;
            }
        }

        /// <summary>
        /// gets the date/time at which the las time the battery voltage went above the high voltage
        /// threshold
        /// </summary>
        public DateTime last_full_charge
        {
            get
            {
                return _last_full_charge;
            }
        }

        /// <summary>
        /// The timer starts disabled and is only enabled by LoadBatteryInfo or a Connected event,
        /// so nothing is polled before a connection exists.
        /// </summary>
        internal Battery(Communications comms, Database database, Sys system) : base(comms)
        {
            _database = database;
            _system = system;
            
            _data_updater_timer = new System.Timers.Timer(_poll_interval_secs * 1000);
            _data_updater_timer.Elapsed += OnUpdateBatteryDataTimerTick;
            _data_updater_timer.AutoReset = true;
            _data_updater_timer.Enabled = false;

            // Runs once here so the properties are populated, or explicitly invalidated, before
            // the first timer tick.
            LoadBatteryInfo();
            _system.OnDataUpdated += _system_OnDataUpdated;
            _comms.OnConnectionStateChanged += Battery_ConnectionStateChanged;
        }

        /// <summary>
        /// Does nothing when no collector exists yet, which happens until system info has been
        /// valid at least once. The callback is not invoked in that case.
        /// </summary>
        public void ResetBatteryDataBlocking(EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null)
        {
            if (_data_collector != null)
            {
                _data_collector.ResetBatteryDataBlocking(on_complete_user_delegate);
            }
        }
        
        /// <summary>
        /// Returns the percentage of battery charge (battery charge in mAh / battery full capacity in mAh)
        /// </summary>
        /// <returns></returns>
        public int getChargePercentage()
        {
            // Returns -1 when info is invalid and 0 to 100 otherwise, so callers can tell
            // "unknown" from "empty".
            int ret_val = 0;
            if (_info_is_valid)
            {
                try
                {
                    // Guards against integer division by zero when the capacity has not been read.
                    if(capacity == 0)
                    {
                        return 0;
                    }
                    // Multiplying before dividing keeps integer precision, for example
                    // 100*750/1500 gives 50. The result is clamped because the charge can exceed
                    // the reported capacity.
                    ret_val = (100 * charge) / capacity;
                    if(ret_val < 0)
                    {
                        ret_val = 0;
                    }
                    if(ret_val > 100)
                    {
                        ret_val = 100;
                    }
                }
                catch
                {
                    ret_val = 0;
                }
            }
            else
            {
                ret_val = -1;
            }
            return ret_val;
        }

        /// <summary>
        /// Clears all values first, so a failed or asynchronous update leaves the component
        /// reporting invalid data instead of stale readings. This runs on timer threads as well as
        /// event threads.
        /// </summary>
        public void LoadBatteryInfo()
        {
            DiscardBatteryInfo();

            if (_system.info_is_valid)
            {                
                // Replaces the collector only when the firmware version changes. The old
                // collector's handler is not detached, so repeated swaps each add a new
                // subscription.
                if(_data_collector == null || ! _data_collector.AcceptsDeviceVersion(_system.fw_version) )
                {
                    _data_collector = BatteryDataCollector.FromDeviceVersion(_system.fw_version, _comms, _database);
                    _data_collector.OnBatteryDataUpdated += new EventHandler<BatteryDataUpdatedEventArgs>(_data_collector_OnBatteryDataUpdated);
                }

                if (_data_collector != null)
                {
                    // Results arrive through _data_collector_OnBatteryDataUpdated, which is what
                    // raises the update event on this path.
                    _data_collector.UpdateData();
                }
            }
            else
            {
                // Without valid system info no collector update will follow, so listeners are told
                // now that the data has been cleared.
                RaiseDataUpdatedEvent();
            }

            // Re-syncs the timer with the connection state on every load, since a tick can fire
            // after a disconnect.
            if (_comms.is_connected)
            {
                _data_updater_timer.Enabled = true;
            }
            else
            {
                _data_updater_timer.Enabled = false;
            }
        }
        
        private void DiscardBatteryInfo()
        {   
            _info_is_valid = false;
            _capacity = 0;        
            _num_full_charges = 0;
            _num_full_discharges = 0;                   
            _has_been_measured = false;
            _voltage = new Voltage(0.0, Voltage.Unit.V);
            _temperature_C = 0.0f;
            _fan_control_temperature_C = 0;
            _last_full_discharge = DateTime.MinValue;
            _last_full_charge = DateTime.MinValue;
            _capacity_update_time = DateTime.MinValue;
        }
        
        private void OnUpdateBatteryDataTimerTick(object source, ElapsedEventArgs e)
        {
            LoadBatteryInfo();
        }

        private void _system_OnDataUpdated(object sender)
        {
            LoadBatteryInfo();
        }

        private void Battery_ConnectionStateChanged(object sender, ConnectionEventArgs event_args)
        {
            if (event_args.conn_status == ConnectionEventArgs.Status.Connected)
            {
                _data_updater_timer.Enabled = true;
            }
            else if (event_args.conn_status == ConnectionEventArgs.Status.Disconnected)
            {
                _data_updater_timer.Enabled = false;
                // The data is cleared and announced on disconnect, so the UI does not show
                // readings from a device that is no longer attached.
                DiscardBatteryInfo();
                RaiseDataUpdatedEvent();
            }
        }
        
        void _data_collector_OnBatteryDataUpdated(object sender, BatteryDataUpdatedEventArgs new_battery_data)
        {
            // The setters are used for capacity and charge so their update timestamps are
            // refreshed. The other fields are written directly.
            capacity = new_battery_data.capacity;
            charge = new_battery_data.charge_mAh;
            _is_plugged = new_battery_data.is_plugged;
            _last_full_discharge = new_battery_data.last_full_discharge;
            _last_full_charge = new_battery_data.last_full_charge;
            _num_full_charges = new_battery_data.num_full_charges;                        
            _num_full_discharges = new_battery_data.num_full_discharges;
            _info_is_valid = new_battery_data.info_is_valid;
            _voltage = new_battery_data.voltage;
            _temperature_C = new_battery_data.temperature_C;
            _fan_control_temperature_C = new_battery_data.fan_control_temperature_C;
            RaiseDataUpdatedEvent();
        }
    }
}
