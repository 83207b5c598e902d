/*
 * Polls a device's probe calibration data on a timer and publishes each new sample through
 * OnNewSample. The constructor creates the timer disabled and makes one immediate ReloadData call;
 * StartDataRetrieval and StopDataRetrieval switch the periodic polling on and off. Replies come
 * back through op_ProbeCalibInfoGetComplete, which drops repeats of the sample already held.
 */
using System;
using System.Linq;
using Smp;
using System.Threading;
using ProbeSpecs;
using System.Windows.Forms;
using System.Timers;
using Utils;

namespace Smp2Controls
{
    /// <summary>
    /// Continuously retrieves the current calibration data of an SMP2 device 
    /// to model the SMP2 sample engine.
    /// </summary>
    public class Smp2SampleController
    {
        /// <summary>
        /// 0.250 s becomes a 250 ms timer interval.
        /// </summary>
        private const float DATA_RELOAD_PERIOD_S = 0.250f;

        private SMP2 _smp;
        private System.Timers.Timer _update_data_timer;
        private ProbeCalibData _calib_data;
        public ProbeCalibData calib_data { get { return _calib_data; } }
        public event Action<ProbeCalibData> OnNewSample;

        public Smp2SampleController(SMP2 smp)
        {
            _smp = smp;
            CleanData();
            // Set up to continuously retrieve data from the device.
            _update_data_timer = new System.Timers.Timer(DATA_RELOAD_PERIOD_S * 1000);
            _update_data_timer.Elapsed += new ElapsedEventHandler(_update_data_timer_Elapsed);
            _update_data_timer.AutoReset = true;
            // Created disabled, so periodic polling begins only with StartDataRetrieval.
            _update_data_timer.Enabled = false;
            // Retrieve data immediately.
            ReloadData();
        }

        ~Smp2SampleController() { StopDataRetrieval(); }

        public void ReloadData()
        {
            // While disconnected, each call, including each timer tick, reports a fresh empty
            // package.
            if (_smp.comms.is_connected)
            {
                _smp.probe.GetCalibDataNonBlocking(op_ProbeCalibInfoGetComplete, 2000);
            }
            else
            {
                // No device is connected, so report an empty data package.
                CleanData();
                OnNewSample.SafeInvoke(_calib_data);
            }
        }

        public void StartDataRetrieval()
        {
            _update_data_timer.Enabled = true;
        }

        public void StopDataRetrieval()
        {
            _update_data_timer.Enabled = false;
        }

        /// <summary>
        /// Repeats are detected by sys_tick: with 1200 stored, a reply with tick 1200 is dropped
        /// and one with 1450 is stored and published; a stored tick of zero or less accepts any
        /// reply.
        /// </summary>
        private void op_ProbeCalibInfoGetComplete(ProbeCalibData calib_data)
        {
            if (_calib_data.sys_tick <= 0 || _calib_data.sys_tick != calib_data.sys_tick)
            {
                _calib_data = calib_data;
                OnNewSample.SafeInvoke(_calib_data);
            }
        }

        private void CleanData()
        {
            _calib_data = new ProbeCalibData();
        }

        /// <summary>
        /// With no SynchronizingObject set, System.Timers raises Elapsed on a thread pool thread,
        /// so OnNewSample may be raised outside the UI thread.
        /// </summary>
        private void _update_data_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ReloadData();
        }
    }
}
