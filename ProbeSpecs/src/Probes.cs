using System;
using System.Collections.Generic;

namespace ProbeSpecs
{
    /// <summary>
    /// Probe models and the enums shared by the meter, the database and the UI. Where an enum's
    /// number is stored in the database or travels on the wire, the value given here is that
    /// number; spellings of one meaning are aliases of one value.
    /// </summary>
    public static class Probes
    {
        /// <summary>
        /// The number is the WP model number ("WP15" is 15), read from serial characters 4-5.
        /// WP15 and WP30 are the same type: the tri-axial DC probe with signed axes.
        /// </summary>
        public enum ProbeType
        {
            Undefined = 0,
            PBP5 = 5,
            SCD_WPH_DC_POL = 15,
            Tri = SCD_WPH_DC_POL,
        }

        /// <summary>Database column data_type and status tag data_type.</summary>
        public enum DataType
        {
            Mixed = 0,
            /// <summary>Spectrum (FFT) data, live or stored.</summary>
            FFT = 1,
            FREQUENTIAL = FFT,
            Freq = FFT,
            SPECTRUM = FFT,
            Spectrum = FFT,
            DataTypeSpectrum = FFT,
            DataTypeFrequency2ch = FFT,
            SPECTRUM_FILTERED = FFT,
            /// <summary>Field over time at one selected frequency.</summary>
            Selective = 2,
            Frequencies = Selective,
            FREQUENCY_RAW = Selective,
            /// <summary>Broadband field strength over time.</summary>
            FieldStrenght = 3,
            FREQUENCY_FILTERED = FieldStrenght,
            RMS_Poll = FieldStrenght,
            TIME = FieldStrenght,
            TEMPORAL = FieldStrenght,
            Temporal = FieldStrenght,
            Time = FieldStrenght,
            /// <summary>Frequency over time (spectrogram).</summary>
            CHP = 4,
            FREQ_LOG = CHP,
            FREQUENTIAL_SONO = CHP,
            MAX_MIN = 5,
            /// <summary>The reader's grid and chart cursor treat it as the spectrum (frequency in the
            /// first column, span/400 resolution).</summary>
            DOSE = FFT,
        }

        /// <summary>Database column sampling_mode, status tags sampling_mode and spatial_avg.</summary>
        public enum SamplingMode
        {
            Spot_Measure = 0,
            Spatial = 1,
            SPATIAL = Spatial,
            Spatial_Average = Spatial,
            SPATIAL_AVG = Spatial,
            /// <summary>Discrete points numbered in order instead of time stamps.</summary>
            Points = 2,
            Discrete = Points,
            SAMPLING = Points,
            Peaks = 3,
        }

        /// <summary>Database column avg_type and status tag avg_type.</summary>
        public enum AvgType
        {
            Sliding = 1,
            SLIDING = Sliding,
            SlidingWindow = Sliding,
        }

        /// <summary>
        /// Gain modes. AUTO, USER96_MAN and MAN are the SET_GAIN modes; FIXED is a fixed gain level
        /// (manual). The replies use their own spellings.
        /// </summary>
        public enum GainMode
        {
            None = -1,
            AUTO = 0,
            Auto = AUTO,
            USER96_MAN = 1,
            MAN = 2,
            FIXED = MAN,
            High = 3,
            Hico = High,
            Medium = 4,
            Low = 5,
            Loco = Low,
        }

        /// <summary>
        /// 0, 1 and 2 are the licence codes of the meter; the negative values are states of this
        /// program (not yet asked, query failed, no valid answer, automatic check postponed).
        /// </summary>
        public enum ProbeLicenseType
        {
            Manual = -4,
            Unknown = -3,
            Error = -2,
            None = -1,
            PROBE_LICENSE_TYPE_NONE = None,
            FreeLicensePrimes = 0,
            PROBE_LICENSE_TYPE_PRO = 1,
            Osmosis = PROBE_LICENSE_TYPE_PRO,
            Asonic_280 = 2,
            Asonic_517 = 3,
        }

        /// <summary>Cast from the sens_mode code.</summary>
        public enum SensitivityMode
        {
            DEFAULT = -1,
            Single = 0,
            Multipoint = 1,
        }

        public enum SensorState
        {
            UNDEFINED,
            CONNECTED,
            NOT_CONNECTED,
            INVALID,
        }

        /// <summary>FFT span; the number is the span in kHz sent in the span parameter.</summary>
        public enum Span
        {
            Auto = 0,
            S40 = 40,
            SP40kHz = S40,
            S400 = 400,
            SP400kHz = S400,
            S4000 = 4000,
            SP4MHz = S4000,
            S40000 = 40000,
            SP40MHz = S40000,
            S400000 = 400000,
            SP400MHz = S400000,
        }

        internal const int MODEL_WP10 = 10;
        internal const int MODEL_WP15 = 15;
        private const int MODEL_WP30 = 30;
        private const float SAMPLING_PERIOD_S = 0.5f;
        private const string DEFAULT_ADJUSTMENT = "1;1;1;";

        /// <summary>
        /// Serials read "yyWPnnxxxx": two digits, "WP", the two-digit model and four digits.
        /// </summary>
        public static bool serialIsValid(string serial)
        {
            bool valid = serial != null && serial.Length == 10 && serial.Substring(2, 2) == "WP";
            for (int i = 0; valid && i < serial.Length; i++)
            {
                if (i != 2 && i != 3 && !char.IsDigit(serial[i]))
                    valid = false;
            }
            return valid;
        }

        /// <summary>
        /// The model number at serial characters 4-5; Undefined when they are missing or not
        /// digits. A WP30 serial gives the WP15 type.
        /// </summary>
        public static ProbeType getTypeFromSerial(string serial)
        {
            ProbeType type = ProbeType.Undefined;
            int model;
            if (serial != null && serial.Length >= 6 && char.IsDigit(serial[4]) && char.IsDigit(serial[5]) &&
                int.TryParse(serial.Substring(4, 2), out model))
            {
                type = (ProbeType)Model(model);
            }
            return type;
        }

        /// <summary>Model number with WP30 folded onto WP15.</summary>
        internal static int Model(ProbeType type)
        {
            return Model((int)type);
        }

        private static int Model(int model)
        {
            return model == MODEL_WP30 ? MODEL_WP15 : model;
        }

        /// <summary>
        /// The specs class of the model (WP10_common, WP15), or null for a model this library has
        /// no specs for. Returns whether one was found.
        /// </summary>
        public static bool GetProbeSpecsClass(ProbeType type, ProbeVersion version, ProbeClass pclass, out Type specs_class)
        {
            switch (Model(type))
            {
                case MODEL_WP10: specs_class = typeof(WP10_common); break;
                case MODEL_WP15: specs_class = typeof(WP15); break;
                default: specs_class = null; break;
            }
            return specs_class != null;
        }

        public static string GetCommercialName(ProbeDefinition definition)
        {
            return GetCommercialName(definition.p_type, definition.p_version.value, definition.p_class.value);
        }

        public static string GetCommercialName(ProbeType type, ProbeNumbering.Id version, ProbeNumbering.Id pclass)
        {
            switch (Model(type))
            {
                case MODEL_WP10: return "WP10 E & H field probe";
                case MODEL_WP15: return "WP15 DC magnetic field probe";
                default: return string.Empty;
            }
        }

        public static string GetFrequencyDescription(ProbeDefinition definition)
        {
            return GetFrequencyDescription(definition.p_type);
        }

        public static string GetFrequencyDescription(string serial, ProbeNumbering.Id version, ProbeNumbering.Id pclass)
        {
            return GetFrequencyDescription(getTypeFromSerial(serial));
        }

        public static string GetFrequencyDescription(string serial, ProbeVersion version, ProbeClass pclass)
        {
            return GetFrequencyDescription(getTypeFromSerial(serial));
        }

        private static string GetFrequencyDescription(ProbeType type)
        {
            switch (Model(type))
            {
                case MODEL_WP10: return "1 Hz - 400 kHz";
                case MODEL_WP15: return "DC - 1 kHz";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Native sampling period of the meter's probe samples (two per second).
        /// </summary>
        public static float GetSamplingPeriod_s(ProbeType type)
        {
            return SAMPLING_PERIOD_S;
        }

        /// <summary>
        /// FFT spans of the model; empty for probes without FFT.
        /// </summary>
        public static List<Span> GetSpansAvailable(ProbeType type, ProbeVersion version, ProbeClass pclass)
        {
            List<Span> spans = new List<Span>();
            if (Model(type) == MODEL_WP10)
            {
                spans.Add(Span.S40);
                spans.Add(Span.S400);
            }
            return spans;
        }

        /// <summary>
        /// Factory adjustment: a unit coefficient per axis, in the ProbeAdjustment text format.
        /// Empty for an undefined probe.
        /// </summary>
        public static string getProbeDefaultAdjustmentString(ProbeDefinition definition)
        {
            return definition.p_type == ProbeType.Undefined ? string.Empty : DEFAULT_ADJUSTMENT;
        }
    }
}
