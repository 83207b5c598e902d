/*
 * Holds one read-only battery reading (charge in mAh, voltage and plug state), stamped with the
 * local time at which it is built.
 */
using System;
using Physics;

namespace Smp
{
    // Battery snapshot
    public class BatteryStatusSnapshot
    {
        int _charge_mAh;
        Voltage _voltage;
        DateTime _capture_time;
        bool _is_plugged;

        public int charge_mAh     {get {return _charge_mAh;}}
        public Voltage voltage     {get {return _voltage;}}
        public DateTime capture_time {get {return _capture_time;}}
        public bool is_plugged {get {return _is_plugged;}}
        public BatteryStatusSnapshot(int charge_mAh, Voltage voltage, bool is_plugged)
        {
            _charge_mAh = charge_mAh;
            _voltage = voltage;
            _is_plugged = is_plugged;
            // The time comes from the constructor call, not from when the device measured the
            // values.
            _capture_time = DateTime.Now;
        }
    }
}
