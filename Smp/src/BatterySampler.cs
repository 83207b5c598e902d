using System;
using System.Collections.Generic;
using Smp.Properties;
using Physics;

namespace Smp
{
    // Object for taking samples and calculating the last battery consumption average
    public class BatterySampler : DataUpdater
    {
        /// <summary>
        /// Samples are kept in capture order, so index 0 is the oldest and the last entry is the
        /// newest.
        /// </summary>
        protected List <BatteryStatusSnapshot> _bat_snapshots;
        public List<BatteryStatusSnapshot> snapshots { get { return _bat_snapshots; } }
        public int sample_count { get { return _bat_snapshots.Count; } }
        private SMP2 _smp2;
        /// <summary>
        /// -1 marks that no brightness reading has succeeded yet, which keeps
        /// lcd_brightness_is_valid false until one does.
        /// </summary>
        private int _lcd_level_percent = -1;
        public int lcd_brightness_percent { get { return _lcd_level_percent; } }
        public bool lcd_brightness_is_valid { get { return lcd_brightness_percent >= 0 && lcd_brightness_percent <= 100; } }
        /// <summary>
        /// Returns null when no samples have been taken.
        /// </summary>
        public BatteryStatusSnapshot last_snapshot
        {
            get
            {
                BatteryStatusSnapshot ret = null;
                if (sample_count > 0) {
                    ret = snapshots[sample_count - 1];
                }
                return ret;
            }
        }

        public BatterySampler(SMP2 smp)
        {
            _smp2 = smp;
            Reset();
            _smp2.battery.OnDataUpdated += new Action<object>(battery_OnDataUpdated);
        }
        
        private void battery_OnDataUpdated(object sender)
        {
            bool plugged_in = _smp2.battery.is_plugged;
            // Reset if the battery plugged status has changed
            if (_bat_snapshots.Count > 0 && _bat_snapshots[0].is_plugged != plugged_in){
                Reset();
            }
            _bat_snapshots.Add(new BatteryStatusSnapshot(_smp2.battery.charge, _smp2.battery.voltage, plugged_in));
            int level_percent;
            // A failed brightness read leaves the previous value in place.
            if (_smp2.lcd.GetBrightnessLevelPercentBlocking(out level_percent))
                _lcd_level_percent = level_percent;
            RaiseDataUpdatedEvent();
        }

        /// <summary>
        /// Flush old sample data.
        /// </summary>
        /// <returns>True on success, false otherwise</returns>
        public bool Reset()
        {
            // Replaces the list rather than clearing it, so a list obtained earlier through
            // snapshots keeps its old samples.
            _bat_snapshots = new List<BatteryStatusSnapshot>();
            return true;
        }

        // Checks the consumption for the last 'current_calc_seconds' seconds
        public bool GetIntensityAverage(int current_calc_seconds, int minimum_valid_charge, out int current_mA)
        {
            bool sample_found = false;
            
            int ret_index = 0;
            int n_elements  = sample_count; // regardless if it's plugged
            
            TimeSpan delta_t;
 
            // Find the first sample that we'll use in the average to check
            for (int i = n_elements-2; i >= 0 && !sample_found; i--)
            {
                delta_t = last_snapshot.capture_time - snapshots[i].capture_time;
                if (delta_t.TotalSeconds >= current_calc_seconds)
                {
                    ret_index = i;
                    sample_found = true;                    
                }
            }

            current_mA = 0;
            bool ok = false;
            if (sample_found)
            {
                delta_t = last_snapshot.capture_time - snapshots[ret_index].capture_time;
                // Both ends of the window must read at least minimum_valid_charge, and a zero time
                // span is rejected to avoid dividing by zero.
                if (delta_t.TotalSeconds > 0 && snapshots[ret_index].charge_mAh >= minimum_valid_charge && last_snapshot.charge_mAh >= minimum_valid_charge)
                {
                    // A falling charge gives a positive draw and a rising charge a negative one.
                    // For example, 1500 mAh down to 1490 mAh over 60 s gives 10 * 3600 / 60 = 600
                    // mA.
                    current_mA = (int)((snapshots[ret_index].charge_mAh - last_snapshot.charge_mAh) * 3600 / delta_t.TotalSeconds);
                    ok = true;
                }
            }
            return ok;
        }

        /// <summary>
        /// Removes samples older than 'current_calc_seconds', thus trimming sample size
        /// </summary>
        /// <param name="current_calc_seconds">Number of seconds to keep the samples for</param>
        public void RemoveSamplesOlderThan(int current_calc_seconds)
        {
            bool sample_found = false;
            int start_index = 0;
            int n_elements = sample_count; // regardless if it's plugged

            TimeSpan delta_t;

            // Find the first sample that we'll use in the average to check
            for (int i = n_elements - 2; i >= 0 && !sample_found; i--)
            {
                delta_t = last_snapshot.capture_time - snapshots[i].capture_time;
                if (delta_t.TotalSeconds >= current_calc_seconds)
                {
                    start_index = i;
                    sample_found = true;
                }
            }
            if (sample_found)
            {
                // Removes start_index items from the front, so the sample at start_index becomes
                // index 0 and stays as the oldest usable point of the window.
                for (int i = 0; i < start_index; i++)
                {
                    snapshots.RemoveAt(0);
                }
            }
        }
    }
}
