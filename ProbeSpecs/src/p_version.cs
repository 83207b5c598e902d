/*
 * DeviceCalibrationData groups probe samples into ProbeCalibrationData entries by probe type and
 * answers field and detector queries across all entries. ProbeDefinition identifies a probe by
 * type, version and class. Each constructor, and each setter of those three, recomputes the specs
 * class, description, commercial name and features through Probes and ProbeFeatures, so those
 * derived values follow the current identity.
 */
using System;
using System.Collections.Generic;
using Physics;
using Utils;

namespace ProbeSpecs
{
    public class DeviceCalibrationData
    {
        private List<ProbeCalibrationData> _probe_calib_data = new List<ProbeCalibrationData>();

        public DeviceCalibrationData()
        {
        }

        /// <summary>
        /// Adds the sample to the first entry whose probe_type matches, or appends a new entry for
        /// that type. It returns true in every case.
        /// </summary>
        public bool AddSampleByProbe(Probes.ProbeType probe_type, ProbeSample sample)
        {
            bool added = false;
            for (int i = 0; !added && i < _probe_calib_data.Count; i++)
            {
                if (_probe_calib_data[i].probe_type == probe_type)
                {
                    _probe_calib_data[i].AddSample(sample);
                    added = true;
                }
            }
            if (!added)
            {
                _probe_calib_data.Add(new ProbeCalibrationData(probe_type, sample));
                added = true;
            }
            return added;
        }

        /// <summary>
        /// When an entry with the type exists, every sample of the set goes into the first such
        /// entry. This method also returns true in every case.
        /// </summary>
        public bool AddSampleByProbe(Probes.ProbeType probe_type, ProbeSampleSet sample_set)
        {
            bool added = false;
            for (int i = 0; !added && i < _probe_calib_data.Count; i++)
            {
                if (_probe_calib_data[i].probe_type == probe_type)
                {
                    foreach (ProbeSample s in sample_set.data)
                    {
                        _probe_calib_data[i].AddSample(s);
                    }
                    added = true;
                }
            }
            if (!added)
            {
                foreach (ProbeSample s in sample_set.data)
                {
                    _probe_calib_data.Add(new ProbeCalibrationData(probe_type, s));
                }
                added = true;
            }
            return added;
        }

        public bool GetIfUnique(EmData.Field field, out ProbeSample sample)
        {
            // With only a field given, the detector defaults to All; with only a detector given,
            // the field defaults to E.
            return GetIfUnique(field, EmData.DetectorType.All, out sample);
        }

        public bool GetIfUnique(EmData.DetectorType detector, out ProbeSample sample)
        {
            return GetIfUnique(EmData.Field.E, detector, out sample);
        }

        public bool GetIfUnique(EmData.Field field, EmData.DetectorType detector, out ProbeSample sample)
        {
            sample = null;
            List<ProbeSample> samples;
            // Succeeds only when exactly one sample matches across all entries: zero or two
            // matches give false and a null sample.
            if (GetSamples(field, detector, out samples) && samples.Count == 1)
            {
                sample = samples[0];
            }
            return (sample != null);
        }

        public bool GetSamples(EmData.Field field, EmData.DetectorType detector, out List<ProbeSample> samples_out)
        {
            // samples_out is never null. Matches from every entry are appended in list order, and
            // true means at least one was found.
            samples_out = new List<ProbeSample>();
            List<ProbeSample> s;
            for (int i = 0; i < _probe_calib_data.Count; i++)
            {
                if (_probe_calib_data[i].samples.GetSamples(field, detector, out s))
                {
                    foreach (ProbeSample sample in s)
                        samples_out.Add(sample);
                }
            }
            return (samples_out.Count > 0);
        }

        public override string ToString()
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder();
            foreach (ProbeCalibrationData pcd in _probe_calib_data)
            {
                str.Append(pcd.ToString());
                // Each entry's text is followed by a single space, trailing one included.
                str.Append(" ");
            }
            return str.ToString();
        }
    }

    public class ProbeDefinition
    {
        protected Probes.ProbeType _p_type;
        protected ProbeVersion _p_version;
        protected ProbeClass _p_class;

        /// <summary>
        /// Set from Probes.GetProbeSpecsClass; when it is null, description and commercial_name are
        /// empty.
        /// </summary>
        private Type _specs_class;
        private string _description = string.Empty;
        private string _commercial_name = string.Empty;

        public Probes.ProbeType p_type
        {
            get { return _p_type; }
            set
            {
                _p_type = value;
                // Assigning any of type, version or class recomputes the dependent data at once.
                GenerateDefinitionDependantData();
            }
        }
        /// <summary>
        /// "WP" plus the type number padded to two digits: type 7 gives "WP07" and 123 gives
        /// "WP123".
        /// </summary>
        public string p_type_str { get { return (("WP" + ((uint)p_type).ToString("00"))); } }
        /// <summary>
        /// The setter goes through p_type, so the dependent data is recomputed as well.
        /// </summary>
        public UInt32 p_type_uint { get { return (uint)p_type; } set { p_type = (Probes.ProbeType)value; } }
        public ProbeVersion p_version
        {
            get { return _p_version; }
            set
            {
                _p_version = value;
                GenerateDefinitionDependantData();
            }
        }
        public ProbeClass p_class
        {
            get { return _p_class; }
            set
            {
                _p_class = value;
                GenerateDefinitionDependantData();
            }
        }
        public string commercial_name { get { return _commercial_name; } }
        public string description { get { return _description; } }
        public ProbeFeatures features { get; protected set; }
        public Type specs_type { get { return _specs_class; } }

        public ProbeDefinition() : this(Probes.ProbeType.Undefined, 0, 0)
        {
        }

        public ProbeDefinition(Probes.ProbeType p_type_, ProbeVersion p_version_, ProbeClass p_class_)
        {
            _p_type = p_type_;
            // New ProbeVersion and ProbeClass objects are built from the arguments rather than
            // storing the references passed in.
            _p_version = new ProbeVersion(p_version_);
            _p_class = new ProbeClass(p_class_);
            GenerateDefinitionDependantData();
        }
        /// <summary>
        /// The unsigned version and class values are cast to int and passed to the int constructor.
        /// </summary>
        public ProbeDefinition(Probes.ProbeType p_type_, UInt32 p_version_, UInt32 p_class_) : this(p_type_, (int)p_version_, (int)p_class_)
        {
        }
        public ProbeDefinition(Probes.ProbeType p_type_, int p_version_ = 0, int p_class_ = 0)
        {
            _p_type = p_type_;
            _p_version = new ProbeVersion(p_version_);
            _p_class = new ProbeClass(p_class_);
            GenerateDefinitionDependantData();
        }

        public ProbeDefinition(ProbeDefinition original) : this(original.p_type, original.p_version, original.p_class)
        {
        }

        /// <summary>
        /// The probe type is taken from the serial through Probes.getTypeFromSerial.
        /// </summary>
        public ProbeDefinition(string serial_, ProbeVersion version_, ProbeClass class_) : this(Probes.getTypeFromSerial(serial_), version_, class_)
        {
        }

        public static bool operator ==(ProbeDefinition def1, ProbeDefinition def2)
        {
            bool match = false;
            if (ReferenceEquals(def1, null) && ReferenceEquals(def2, null)) match = true;
            else if (ReferenceEquals(def1, null) || ReferenceEquals(def2, null)) match = false;
            else match = (def1.p_type == def2.p_type && (ProbeNumbering)def1.p_version == (ProbeNumbering)def2.p_version && (ProbeNumbering)def1.p_class == (ProbeNumbering)def2.p_class);

            return match;
        }

        public static bool operator !=(ProbeDefinition def1, ProbeDefinition def2)
        {
            return !(def1 == def2);
        }

        public override bool Equals(object obj)
        {
            // as gives null for any other type, and a null non-self never equals this, so Equals
            // returns false for foreign objects.
            ProbeDefinition probe_def = obj as ProbeDefinition;
            bool match = false;
            if (obj != null && this == probe_def)
                match = true;
            return match;
        }

        public override int GetHashCode()
        {
            // Packs type, version and class into one number: type 5, version 2, class 1 gives
            // 50201. Values of 100 or more can overlap, which only adds hash collisions.
            return (this.p_type_uint * 10000 + p_version.value_uint * 100 + p_class.value_uint).GetHashCode();
        }

        private void GenerateDefinitionDependantData()
        {
            Probes.GetProbeSpecsClass(this.p_type, this.p_version, this.p_class, out _specs_class);
            if (_specs_class != null)
            {
                _description = Probes.GetFrequencyDescription(this);
                _commercial_name = Probes.GetCommercialName(this);
            }
            else
            {
                _description = string.Empty;
                _commercial_name = string.Empty;
            }

            // A new ProbeFeatures replaces the previous one on every recompute, then gets the
            // features for this type, version and class.
            features = new ProbeFeatures();
            ProbeFeatures.SetModelDependantFeatures(p_type, p_version, features);
        }
    }
}
