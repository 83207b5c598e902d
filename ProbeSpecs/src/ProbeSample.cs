using System.Collections.Generic;
using Physics;

namespace ProbeSpecs
{
    /// <summary>
    /// One field sample of a probe: the field value and the detector that produced it. An empty
    /// sample has no field.
    /// </summary>
    public class ProbeSample
    {
        public FieldValue field { get; set; }
        public EmData.DetectorType detector { get; set; }

        public ProbeSample()
        {
            detector = EmData.DetectorType.Rms;
        }
    }

    /// <summary>
    /// A calibration sample: the calibrated field with the raw axis voltages, noise, gain, probe
    /// feed rails and temperatures it was taken with. The empty sample keeps every member that the
    /// views read non-null.
    /// </summary>
    public class ProbeCalibData : ProbeSample
    {
        private long _sys_tick;
        private List<Temperature> _temperatures = new List<Temperature>();

        public ProbeVoltages voltages_field { get; set; }
        public ProbeVoltages noise { get; set; }
        public ProbeGain gain_info { get; set; }
        /// <summary>+5 V feed rail of the probe.</summary>
        public Voltage power_plus { get; set; }
        /// <summary>-5 V feed rail of the probe.</summary>
        public Voltage power_minus { get; set; }
        /// <summary>Device tick of the sample; 0 for an empty sample.</summary>
        public long sys_tick { get { return _sys_tick; } }
        public List<Temperature> temperatures { get { return _temperatures; } }

        public ProbeCalibData()
        {
            voltages_field = new ProbeVoltages(0, 0, 0, Voltage.Unit.mV);
            noise = new ProbeVoltages(0, 0, 0, Voltage.Unit.mV);
            gain_info = new ProbeGain();
            power_plus = new Voltage(0, Voltage.Unit.V);
            power_minus = new Voltage(0, Voltage.Unit.V);
        }

        public void SetTimestamp(long sys_tick)
        {
            _sys_tick = sys_tick;
        }

        public void AddTemperature(Temperature t)
        {
            _temperatures.Add(t);
        }
    }

    public class ProbeSampleSet
    {
        private List<ProbeSample> _data = new List<ProbeSample>();

        public List<ProbeSample> data { get { return _data; } }

        /// <summary>
        /// The samples of the field (by the unit of their value) and detector, in order;
        /// DetectorType.All matches every detector. True if any matched.
        /// </summary>
        public bool GetSamples(EmData.Field field, EmData.DetectorType detector, out List<ProbeSample> samples)
        {
            samples = new List<ProbeSample>();
            foreach (ProbeSample s in _data)
            {
                EmData.Field sample_field;
                if (s.field != null && FieldUnits.GetFieldByUnit(s.field.unit, out sample_field) && sample_field == field &&
                    (detector == EmData.DetectorType.All || s.detector == detector))
                {
                    samples.Add(s);
                }
            }
            return samples.Count > 0;
        }
    }

    /// <summary>
    /// The calibration samples of one probe type.
    /// </summary>
    public class ProbeCalibrationData
    {
        private ProbeSampleSet _samples = new ProbeSampleSet();

        public Probes.ProbeType probe_type { get; private set; }
        public ProbeSampleSet samples { get { return _samples; } }

        public ProbeCalibrationData(Probes.ProbeType probe_type, ProbeSample first_sample)
        {
            this.probe_type = probe_type;
            AddSample(first_sample);
        }

        public void AddSample(ProbeSample sample)
        {
            _samples.data.Add(sample);
        }

        /// <summary>For example "WP15:3", the probe type and its number of samples.</summary>
        public override string ToString()
        {
            return "WP" + ((uint)probe_type).ToString("00") + ":" + _samples.data.Count;
        }
    }
}
