/*
 * Provides a parameterless update event and a moving average over logged samples. DataUpdater lets
 * subclasses raise OnDataUpdated with themselves as the argument. Averager is fed samples one at a
 * time through Add and keeps the latest arithmetic and quadratic (root mean square) averages of
 * the window. It only works when the measure and probe are valid and the measure logs at the
 * probe's own sampling period. Otherwise can_calculate_from_db stays false and every later call
 * does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Smp
{
    public class DataUpdater
    {
        public event Action<object> OnDataUpdated;
        
        public DataUpdater()
        {
            
        }
        /// <summary>
        /// Virtual so that subclasses can add their own work around raising the event.
        /// </summary>
        protected virtual void RaiseDataUpdatedEvent()
        {
            Utils.EventHandlerExtensions.SafeInvoke<object>(OnDataUpdated, this);
        }
    }

    public class Averager
    {
        public bool can_calculate_from_db { get; protected set; }
        public float quadratic_average { get; protected set; }
        public float arithmetic_average { get; protected set; }
        List<Sample> _window;
        int _max_samples_in_window;

        Measure _measure;
        ProbeData _probe;

        /// <summary>
        /// When any check fails, _window stays null; Add and CalculateAverages check
        /// can_calculate_from_db before touching it.
        /// </summary>
        public Averager(Measure measure, ProbeData probe)
        {
            can_calculate_from_db = false;
            _measure = measure;
            _probe = probe;

            if (measure != null && probe != null && measure.is_valid && probe.is_valid)
            {
                if (measure.log_interval_sec == ProbeSpecs.Probes.GetSamplingPeriod_s(probe.type))
                {

                    // The window holds one averaging interval of samples. For example, a 60 s
                    // average with a 10 s log interval gives 6 samples, and the cast drops any
                    // fraction.
                    _max_samples_in_window = (int)(measure.avg_interval_sec / measure.log_interval_sec);
                    _window = new List<Sample>();
                    can_calculate_from_db = true;
                }
            }
        }



        internal MeasureCoherenceReport GetAveragerWarnings()
        {
            MeasureCoherenceReport report = new MeasureCoherenceReport(_measure.id);
            if (!can_calculate_from_db)
            {
                report.AddWarning(MeasureCoherenceReport.Flags.CannotCalculateAverageFromDbData, string.Empty);
            }
            else
            {
                // This is the largest per-sample value whose squares can be summed over a full
                // window within float range. For a 6-sample window it is about 7.5e18.
                double max_val_before_square_overflows = Math.Sqrt(float.MaxValue / _max_samples_in_window);

                // arbitrary value to decide if there would be a problem with probable overflow problems
                if (max_val_before_square_overflows < 1e6)
                {
                    report.AddWarning(MeasureCoherenceReport.Flags.AveragerCouldOverflow, "If all samples were over " + max_val_before_square_overflows.ToString());
                }
            }

            return report;
        }

        internal void Add(Sample sample)
        {
            if (can_calculate_from_db)
            {
                _window.Add(sample);
            
                // A sliding window drops the oldest samples and recalculates on every sample. Any
                // other average type waits for a full block, averages it, then starts an empty
                // one.
                if (_measure.avg_type == ProbeSpecs.Probes.AvgType.SlidingWindow)
                {
                    while (_window.Count > _max_samples_in_window)
                    {
                        _window.RemoveAt(0);
                    }
                    CalculateAverages();
                }
                else
                {
                    if (_window.Count >= _max_samples_in_window)
                    {
                        CalculateAverages();
                        _window.Clear();
                    }
                }
            }
        }

        private void CalculateAverages()
        {
            double sum = 0;
            double sum_sqr = 0;

            if (can_calculate_from_db)
            {
                for (int i = 0; i < _window.Count; i++)
                {
                    sum += _window[i].t;
                    // The sum of squares feeds the quadratic average.
                    sum_sqr += _window[i].t * _window[i].t;

                }
                // Guards against dividing by an empty window.
                if (_window.Count > 0)
                {
                    arithmetic_average = (float)(sum / _window.Count);
                    quadratic_average = (float)Math.Sqrt(sum_sqr / _window.Count);
                }
            }
        }
    }
}
