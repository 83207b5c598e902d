/*
 * Holds a probe's frequency-dependent correction factors, either parsed from a semicolon-separated
 * string or loaded from the device. Get, set and delete operations run non-blocking. After a set
 * or delete, a one-second delayed reload refreshes the cache, and each reload completion raises
 * the data updated event. Connecting triggers a reload, and disconnecting clears the data.
 * ToString writes the same layout that the string constructor reads.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Timers;
using System.Globalization;
using ProbeSpecs;
using Utils;
using Smp2Commands;

namespace Smp
{
    public class ProbeCorrection : SmpComponent
    {
        /// <summary>
        /// Needs at least two factors and 0 &lt;= f_min &lt; f_max; after a reset both limits are
        /// -1, so the data is invalid.
        /// </summary>
        public bool is_valid { get { return _factors.Count >= 2 && f_max >= 0 && f_min >= 0 && f_max > f_min; } }

        public List<ProbeCorrectionFactorAtFrequency> factors { get { return _factors; } }
        private List<ProbeCorrectionFactorAtFrequency> _factors;

        public long f_max { get { return _f_max; } }
        public long f_min { get { return _f_min; } }
        private long _f_max = -1;
        private long _f_min = -1;

        private Probe _probe;

        /// <summary>
        /// The layout is f_min;f_max followed by groups of five fields: frequency, x, y, z and a
        /// flag. For example, "100;5000;100;1.0;1.1;1.2;1" gives f_min 100, f_max 5000 and one
        /// factor at 100 whose higher frequencies are valid.
        /// </summary>
        public ProbeCorrection(string str, Probe probe, Communications comms)
            : base(comms)
        {
            int i = 0;
            string[] parts = str.Split(new char[] { ';' } );
            
            long temp_f = 0;
            float temp_kx = 0.0f;
            float temp_ky = 0.0f;
            float temp_kz = 0.0f;
            ProbeCorrectionFactorAtFrequency cur_factor;
            _probe = probe;

            // This must run before parsing because it creates the _factors list that the loop
            // appends to.
            DiscardAllData();

            if (parts.Length != 0)
            {
                // A field that fails to parse becomes 0, because TryParse writes 0 on failure;
                // here that replaces the -1 set by DiscardAllData.
                long.TryParse(parts[i++], NumberStyles.Number, CultureInfo.InvariantCulture, out _f_min);
            }
            if (parts.Length > 1)
            {
                long.TryParse(parts[i++], NumberStyles.Number, CultureInfo.InvariantCulture, out _f_max);
            }
            // A factor is added only when the fifth field of a group is reached, so a trailing
            // incomplete group is dropped.
            while ( i < parts.Length )
            {
                if ( (i-2) % 5 == 0 ) // group of 5: freq, factorx, factory, factorz, factorbool, freq, factorx, etc.
                {
                    long.TryParse(parts[i], NumberStyles.Number, CultureInfo.InvariantCulture, out temp_f);
                }
                else if ( (i-2) % 5 == 1 )
                {
                    float.TryParse(parts[i], NumberStyles.Number, CultureInfo.InvariantCulture, out temp_kx);
                }
                else if ((i - 2) % 5 == 2)
                {
                    float.TryParse(parts[i], NumberStyles.Number, CultureInfo.InvariantCulture, out temp_ky);
                }
                else if ((i - 2) % 5 == 3)
                {
                    float.TryParse(parts[i], NumberStyles.Number, CultureInfo.InvariantCulture, out temp_kz);
                }
                else 
                {
                    int temp_int;
                    bool temp_greater_f_are_valid = !int.TryParse(parts[i], out temp_int) || temp_int != 0; // 'greater' if int parse succeeds AND int != 0, 'lesser' if int parse succeeds AND int == 0, and it defaults to 'greater' in case int parse fails
                    cur_factor = new ProbeCorrectionFactorAtFrequency(temp_f, temp_kx, temp_ky, temp_kz, temp_greater_f_are_valid);
                    _factors.Add(cur_factor);
                }
                i += 1;
            }
            // An instance built from a string does not read the device at first, but it reloads on
            // the next connect.
            _comms.OnConnectionStateChanged += new EventHandler<ConnectionEventArgs>(_comms_OnConnectionStateChanged);
        }

        /// <summary>
        /// This constructor starts empty and fills asynchronously from the device; is_valid stays
        /// false until the reload completes.
        /// </summary>
        public ProbeCorrection(Probe probe, Communications comms)
            : base(comms)
        {
            _probe = probe;
            DiscardAllData();
            _comms.OnConnectionStateChanged += new EventHandler<ConnectionEventArgs>(_comms_OnConnectionStateChanged);
            ReloadNonBlocking();
        }

        public void DeleteNonBlocking()
        {
            RunOperationNonBlocking (
                new CommandProbeDeleteCorrection(3000), 
                new EventHandler<DeviceOperationEventArgs>(op_OnDeleteOperationComplete),
                null
            );
        }

        internal void ReloadNonBlocking()
        {
            RunOperationNonBlocking(new CommandProbeGetCorrection(3000), new EventHandler<DeviceOperationEventArgs>(op_OnReloadOperationComplete), null);
        }

        /// <summary>
        /// The cached factors and limits stay unchanged until the delayed reload after completion;
        /// note that the command takes f_max before f_min, with a 30000 ms timeout.
        /// </summary>
        public void SaveNew(List<ProbeCorrectionFactorAtFrequency> new_factors, long new_f_min, long new_f_max)
        {
            
            RunOperationNonBlocking( new CommandProbeSetCorrection(new_f_max, new_f_min, new_factors, 30000), new EventHandler<DeviceOperationEventArgs>(op_OnSaveCorrectionOperationComplete), null);
        }

        /// <summary>
        /// If the probe info is invalid, this first clears the cached data, so the output then
        /// carries only the reset limits and no factors.
        /// </summary>
        public override string ToString()
        {
            StringBuilder ret = new StringBuilder();
            if (!_probe.info_is_valid)
            {
                DiscardAllData();
            }
            ret.Append(DataUtils.ToLongString(_f_min) + ";");
            ret.Append(DataUtils.ToLongString(_f_max));
            foreach (ProbeCorrectionFactorAtFrequency temp in _factors)
            {
                ret.Append(";" + DataUtils.ToLongString(temp.f) + ";" + DataUtils.ToLongString(temp.x) + ";" + DataUtils.ToLongString(temp.y) + ";" + DataUtils.ToLongString(temp.z) + ";" + (temp.greater_f_are_valid ? "1" : "0"));
            }
            return ret.ToString();
        }

        /// <summary>
        /// A reply without a typed result clears the data, and the update event is raised in both
        /// cases.
        /// </summary>
        private void op_OnReloadOperationComplete(object sender, DeviceOperationEventArgs event_args)
        {
            ReplyProbeGetCorrection answer_typed;
            if (event_args.answer.GetTypedResult(out answer_typed))
            {
                _factors = answer_typed.factors;
                _f_max = answer_typed.f_max;
                _f_min = answer_typed.f_min;
            }
            else
            {
                DiscardAllData();
            }
            RaiseDataUpdatedEvent();
        }

        /// <summary>
        /// The reload runs one second later, whether or not the delete succeeded.
        /// </summary>
        private void op_OnDeleteOperationComplete(object sender, DeviceOperationEventArgs event_args)
        {
            TimerUtils.RunDelayedFunction(new ElapsedEventHandler(timer_triggered_ReloadData), 1000);
        }

        private void op_OnSaveCorrectionOperationComplete(object sender, DeviceOperationEventArgs event_args)
        {
            TimerUtils.RunDelayedFunction(new ElapsedEventHandler(timer_triggered_ReloadData), 1000);
        }

        private void timer_triggered_ReloadData(object sender, ElapsedEventArgs e)
        {
            ReloadNonBlocking();
        }

        /// <summary>
        /// Connection statuses other than Connected and Disconnected are ignored.
        /// </summary>
        private void _comms_OnConnectionStateChanged(object sender, ConnectionEventArgs event_args)
        {
            if (event_args.conn_status == ConnectionEventArgs.Status.Connected)
            {
                ReloadNonBlocking();
            }
            else if (event_args.conn_status == ConnectionEventArgs.Status.Disconnected)
            {
                DiscardAllData();
                RaiseDataUpdatedEvent();
            }
        }

        /// <summary>
        /// Resets to an empty list with -1 limits, which makes is_valid false.
        /// </summary>
        private void DiscardAllData()
        {
            _factors = new List<ProbeCorrectionFactorAtFrequency>();
            _f_max = -1;
            _f_min = -1;
        }
    }
}
