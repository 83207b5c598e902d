/*
 * Wraps a device's XML reply (XmlReply) in typed reply classes that convert tagged reply values
 * into numbers, flags, strings and enums. Most classes derive from ReplyResultDefaultConstructor
 * and read each value inside the property getter, through ParseTag or the my_tagged_data lookup.
 * Nothing is cached, so each property read parses the tag again and builds any object it returns
 * anew. ReplyProbeOffsetMeasure differs: it walks the XML sample nodes once in its constructor and
 * keeps the result in a list. All constructors are internal, so only code in this assembly can
 * create these replies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using ProbeSpecs;
using Utils;
using Physics;

namespace Smp2Commands
{
    /// <summary>
    /// Reply to a span change on the expansion board, turning the numeric span value back into a
    /// Probes.Span.
    /// </summary>
    public class ReplyExp400kSetProbeSpan : ReplyResultDefaultConstructor<ReplyExp400kSetProbeSpan>
    {
        private const String TAG_SPAN = "span";

        /// <summary>
        /// The reply carries the span as an integer (40, 400, 4000, 40000 or 400000), and each maps
        /// to one enum member; for example 4000 gives SP4MHz.
        /// </summary>
        public Probes.Span span
        {
            get
            {
                Probes.Span span = Probes.Span.Auto;
                // The fallback passed to ParseTag is -1, which matches no case. If that fallback
                // is returned, the result is Auto.
                switch (this.ParseTag(TAG_SPAN, -1))
                {
                    case 40: span = Probes.Span.SP40kHz; break;
                    case 400: span = Probes.Span.SP400kHz; break;
                    case 4000: span = Probes.Span.SP4MHz; break;
                    case 40000: span = Probes.Span.SP40MHz; break;
                    case 400000: span = Probes.Span.SP400MHz; break;
                    // Any value outside the five known spans, including 0 or a negative number,
                    // also gives Auto rather than an error.
                    default: span = Probes.Span.Auto; break;
                }
                return span;
            }
        }
        internal ReplyExp400kSetProbeSpan(XmlReply xml_reply)
            : base(xml_reply)
        {
        }

    }

    /// <summary>
    /// Expansion board state as reported by the device: whether the board is present, powered and
    /// hibernating, plus its baud rate.
    /// </summary>
    public class ReplyGetExpansionBoardData : ReplyResultDefaultConstructor<ReplyGetExpansionBoardData>
    {
        private const String TAG_EXP400K_IS_PRESENT = "exp400k_is_present";
        private const String TAG_IS_HIBERNATING = "is_hibernating";
        private const String TAG_IS_POWERED = "is_powered";
        private const String TAG_BAUDRATE = "baudrate";

        /// <summary>
        /// A missing or unparsable baud rate can come back as the fallback 0, so callers cannot
        /// tell that case apart from a real 0.
        /// </summary>
        public int baudrate
        {
            get { return this.ParseTag(TAG_BAUDRATE, 0); }
        }

        public bool is_present
        {
            get { return this.ParseTag(TAG_EXP400K_IS_PRESENT, false); }
        }

        public bool is_powered
        {
            get { return this.ParseTag(TAG_IS_POWERED, false); }
        }

        public bool is_hibernating
        {
            get { return this.ParseTag(TAG_IS_HIBERNATING, false); }
        }

        internal ReplyGetExpansionBoardData(XmlReply xml_reply)
            : base(xml_reply)
        {
        }

        /// <summary>
        /// Only is_present decides the text; power, hibernation and baud rate are not shown.
        /// </summary>
        public override string ToString()
        {
            return this.is_present ? "Exp400k found" : "No expansion board found";
        }
    }

    /// <summary>
    /// Battery readings from the device. The tag names carry the units: mAh for capacity and
    /// charge, mV for voltage, degrees C for temperatures.
    /// </summary>
    public class ReplyGetBatteryInfo : ReplyResultDefaultConstructor<ReplyGetBatteryInfo>
    {
		private const String TAG_CAPACITY = "capacity_mAh";
		private const String TAG_CHARGE = "charge_mAh";
		private const String TAG_IS_CHARGING = "is_charging";
		private const String TAG_IS_PLUGGED = "is_plugged";
		private const String TAG_VOLTAGE = "voltage_mV";
        private const String TAG_TEMPERATURE = "temperature_C";
        private const String TAG_FAN_CONTROL_TEMPERATURE = "fan_control_C";

		/// <summary>
		/// The raw integer is read as millivolts and wrapped in a Voltage tagged with
		/// Voltage.Unit.mV. A reply value of 3700 becomes a 3700 mV Voltage, and each read builds a
		/// new Voltage.
		/// </summary>
		public Voltage voltage
		{
			get { return new Voltage(this.ParseTag(TAG_VOLTAGE, 0), Voltage.Unit.mV); }
		}

		public int capacity_mAh
		{
			get { return this.ParseTag(TAG_CAPACITY, 0); }
		}

		public int charge_mAh
		{
			get { return this.ParseTag(TAG_CHARGE, 0); }
		}

		public bool is_charging
		{
			get { return this.ParseTag(TAG_IS_CHARGING, false); }
		}

		public bool is_plugged
		{
			get { return this.ParseTag(TAG_IS_PLUGGED, false); }
		}

        /// <summary>
        /// Uses the float overload of ParseTag, so fractional temperatures are kept, while the fan
        /// control temperature below uses the int overload.
        /// </summary>
        public float temperature_C
        {
            get { return this.ParseTag(TAG_TEMPERATURE, 0f); }
        }

        public int fan_control_temperature_C
        {
            get { return this.ParseTag(TAG_FAN_CONTROL_TEMPERATURE, 0); }
        }

		internal ReplyGetBatteryInfo(XmlReply xml_reply)
			: base(xml_reply)
		{
		}
	}

    /// <summary>
    /// Firmware version of the expansion board, returned as the raw reply text with no parsing. The
    /// fallback passed is the empty string.
    /// </summary>
    public class ReplyExp400kGetFwVersion : ReplyResultDefaultConstructor<ReplyExp400kGetFwVersion>
    {
        private const String TAG_VERSION = "version";

        public string version
        {
            get { return this.ParseTag(TAG_VERSION, string.Empty); }
        }

        internal ReplyExp400kGetFwVersion(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Reply to a limit selection, turning the limit tag into a Limit.Id.
    /// </summary>
    public class ReplySetLimit : ReplyResultDefaultConstructor<ReplySetLimit>
    {
        private const String TAG_LIMIT = "limit";

        /// <summary>
        /// Starts at Limit.Id.None, so a reply with no limit tag at all gives None.
        /// </summary>
        public Limit.Id limit
        {
            get
            {
                Limit.Id selected_limit = Limit.Id.None;
                if (this.my_tagged_data.ContainsKey(TAG_LIMIT))
                {
                    // Enum.TryParse accepts a case-sensitive enum member name or a numeric string.
                    // A numeric string succeeds even when no member has that value. When it fails,
                    // it writes default(Limit.Id) into selected_limit before the string checks
                    // below run.
                    if (Enum.TryParse(my_tagged_data[TAG_LIMIT], out selected_limit))
                    {
                        // nothing to do, the selected_limit has been set
                    }
                    else if (string.Compare(this.my_tagged_data[TAG_LIMIT], "none") == 0)
                    {
                        // The three literal strings are compared case-sensitively, so "Public"
                        // matches neither these nor any other branch. A string that matches
                        // nothing leaves selected_limit holding what the failed TryParse wrote.
                        selected_limit = Limit.Id.None;
                    }
                    else if (string.Compare(this.my_tagged_data[TAG_LIMIT], "public") == 0)
                    {
                        selected_limit = Limit.Id.AccessPublic;
                    }
                    else if (string.Compare(this.my_tagged_data[TAG_LIMIT], "workers") == 0)
                    {
                        selected_limit = Limit.Id.AccessWorkers;
                    }
                }
                // Example: "public" fails TryParse if no member has exactly that name, then
                // matches the second literal and gives AccessPublic.
                return selected_limit;
            }
        }

        internal ReplySetLimit(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Reply to a filter change on the expansion board, turning the filter frequency back into a
    /// WP10_common.Filter.
    /// </summary>
    public class ReplyExp400kSetProbeFilter : ReplyResultDefaultConstructor<ReplyExp400kSetProbeFilter>
    {
        private const String TAG_FILTER = "filter";

        public WP10_common.Filter filter
        {
            get
            {
                WP10_common.Filter new_filter = WP10_common.Filter.NA;
                // Only 1, 10, 25 and 100 are known. The -1 fallback passed to ParseTag and every
                // other value give Filter.NA.
                switch (this.ParseTag(TAG_FILTER, -1))
                {
                    case 1: new_filter = WP10_common.Filter.hz1; break;
                    case 10: new_filter = WP10_common.Filter.hz10; break;
                    case 25: new_filter = WP10_common.Filter.hz25; break;
                    case 100: new_filter = WP10_common.Filter.hz100; break;
                    default: new_filter = WP10_common.Filter.NA; break;
                }

                return new_filter;
            }
        }

        internal ReplyExp400kSetProbeFilter(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Reply giving the description of the currently selected field as plain text.
    /// </summary>
    public class ReplyGetSelField : ReplyResultDefaultConstructor<ReplyGetSelField>
    {
        private const String TAG_DESCR = "descr";

        public string selected_field
        {
            get
            {
                string field_descr = string.Empty;
                // Reads my_tagged_data directly instead of ParseTag. The stored text is returned
                // unchanged, and an empty string is returned when the "descr" tag is absent.
                if (this.my_tagged_data.ContainsKey(TAG_DESCR))
                {
                    field_descr = this.my_tagged_data[TAG_DESCR];
                }

                return field_descr;
            }
        }
        internal ReplyGetSelField(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Reply to a field selection. The "field" tag is exposed both as raw text and as an
    /// EmData.Field.
    /// </summary>
    public class ReplySetField : ReplyResultDefaultConstructor<ReplySetField>
    {
        private const String TAG_DESCR = "field";

        /// <summary>
        /// The constant is named TAG_DESCR, but it holds "field", so this is the raw field tag
        /// text. The fallback passed is the empty string.
        /// </summary>
        public string selected_field
        {
            get { return this.ParseTag(TAG_DESCR, string.Empty); }
        }

        /// <summary>
        /// Falls back to EmData.Field.E both when the tag is missing and when its text matches
        /// neither E nor H.
        /// </summary>
        public EmData.Field field
        {
            get
            {
                EmData.Field selected_field = EmData.Field.E;
                if (this.my_tagged_data.ContainsKey(TAG_DESCR))
                {
                    // The comparisons ignore case, so "e", "E", "field_e" and "FIELD_E" all select
                    // E. Likewise "h" or "Field_H" select H in the next branch.
                    if ((string.Compare(this.my_tagged_data[TAG_DESCR], "E", true) == 0) || (string.Compare(this.my_tagged_data[TAG_DESCR], "FIELD_E", true) == 0))
                    {
                        selected_field = EmData.Field.E;
                    }
                    else if ((string.Compare(this.my_tagged_data[TAG_DESCR], "H", true) == 0) || (string.Compare(this.my_tagged_data[TAG_DESCR], "FIELD_H", true) == 0))
                    {
                        selected_field = EmData.Field.H;
                    }
                }
                return selected_field;
            }
        }
        internal ReplySetField(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Reply to a gain change: the chosen gain number, how many gains exist, the gain mode, and the
    /// list of modes the probe accepts.
    /// </summary>
    public class ReplySetGain : ReplyResultDefaultConstructor<ReplySetGain>
    {
        private const String TAG_GAIN_MODE = "mode";
        private const String TAG_GAIN = "gain";
        private const String TAG_NUM_GAINS = "num_gains";
        private const String TAG_ACCEPTED_MODES = "accepted_gain_modes";
        public int probe_gain
        {
            get { return this.ParseTag(TAG_GAIN, -1); }
        }

        public int num_gains
        {
            get { return this.ParseTag(TAG_NUM_GAINS, 0); }
        }

        /// <summary>
        /// Mode codes are 0 High, 1 Medium and 2 Low. Any other value, including the -1 fallback,
        /// is reported as Auto.
        /// </summary>
        public Probes.GainMode gain_mode
        {
            get 
            {
                Probes.GainMode gain_mode = Probes.GainMode.Auto;
                switch (this.ParseTag(TAG_GAIN_MODE, -1))
                {
                    case 0: gain_mode = Probes.GainMode.High; break;
                    case 1: gain_mode = Probes.GainMode.Medium; break;
                    case 2: gain_mode = Probes.GainMode.Low; break;
                    default: gain_mode = Probes.GainMode.Auto; break;
                }
                return gain_mode;
            }
        }
        /// <summary>
        /// Builds a new list on every read from a semicolon-separated list of mode codes, using the
        /// same 0/1/2 mapping as gain_mode.
        /// </summary>
        public List<Probes.GainMode> accepted_gain_modes
        {
            get
            {
                char[] delimiters = { ';' };
                List<Probes.GainMode> gain_modes = new List<Probes.GainMode>();
                if (my_tagged_data.ContainsKey(TAG_ACCEPTED_MODES))
                {
                    int mode_value;
                    // Splitting an empty tag gives one empty entry, which fails int.TryParse, so
                    // the list comes back empty rather than holding Auto.
                    string[] gain_list = this.my_tagged_data[TAG_ACCEPTED_MODES].Split(delimiters);
                    foreach (string gain_mode in gain_list)
                    {
                        // Entries that are not integers, or integers other than 0, 1 and 2, are
                        // skipped without error. Duplicates are kept. For example "0;2;x;5;2"
                        // gives [High, Low, Low].
                        if (int.TryParse(gain_mode, out mode_value))
                        {
                            switch(mode_value)
                            {
                                case 0: gain_modes.Add(Probes.GainMode.High); break;
                                case 1: gain_modes.Add(Probes.GainMode.Medium); break;
                                case 2: gain_modes.Add(Probes.GainMode.Low); break;
                            }                            
                        }
                    }
                }
                return gain_modes;
            }
        }
        internal ReplySetGain(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Snapshot of the measurement state: probe connection and serial, logging and averaging
    /// settings, display units, probe gain, filter, span, FFT averaging, limits and power flags.
    /// </summary>
    public class ReplyMeasureStatus : ReplyResultDefaultConstructor<ReplyMeasureStatus>
    {
        private const String TAG_PROBE_CONNECTED = "probe_connected";
        private const String TAG_PROBE_SERIAL = "probe_serial";
        private const String TAG_IS_LOGGING = "is_logging";
        private const String TAG_AVG_INT_SEC = "avg_interval_sec";
        private const String TAG_AVG_TYPE = "avg_type";
        private const String TAG_DATA_TYPE = "data_type";
        private const String TAG_LOG_INT_SEC = "log_interval_sec";
        private const String TAG_MEASUREMENT_TIME_SEC = "measurement_time_sec";
        private const String TAG_DISPLAY_UNITS = "display_units";
        private const String TAG_ELLAPSED_MEASURE_SEC = "ellapsed_measure_sec";

        private const String TAG_PROBE_GAIN = "gain";
        private const String TAG_PROBE_FILTER = "filter";
        private const String TAG_PROBE_SPAN = "span";
        private const String TAG_REF_LIMIT = "ref_limit";
        private const String TAG_FFT_AVG = "fft_avg";
        private const String TAG_SPATIAL_AVG = "spatial_avg";
        private const String TAG_WORK_FREQ = "work_freq_hz";
        private const String TAG_CF_ON = "correction_factor_on";
        private const String TAG_LIMIT_USE_LOWEST = "calc_limit_use_lowest";
        private const String TAG_LIMIT_IS_CALCULATED = "limit_is_calculated";
        private const String TAG_SAMPLE_ENGINE_RUNNING = "sample_engine_running";
        private const String TAG_FIELD_TYPE = "field_stat_var";
        private const String TAG_MAX_HOLD_SCONDS = "max_hold_seconds";
        private const String TAG_LOW_POWER = "low_power";
        private const String TAG_FIELD = "field_type";

        public bool low_power
        {
            get { return this.ParseTag(TAG_LOW_POWER, false); }
        }

        public bool sample_engine_running
        {
            get { return this.ParseTag(TAG_SAMPLE_ENGINE_RUNNING, false); }
        }

        public bool probe_connected
        {
            get { return this.ParseTag(TAG_PROBE_CONNECTED, false); }
        }

        public bool is_logging
        {
            get { return this.ParseTag(TAG_IS_LOGGING, false); }
        }

        /// <summary>
        /// Returns the serial only when the probe is reported as connected.
        /// </summary>
        public string probe_serial
        {
            get
            {
                string serial = string.Empty;

                // When probe_connected is false, the result is empty even if the reply also
                // carries a serial tag. Every read parses both tags again.
                if (this.probe_connected)
                {
                    serial = this.ParseTag(TAG_PROBE_SERIAL, string.Empty);
                }

                return serial;
            }
        }

        public float max_hold_sec
        {
            get { return this.ParseTag(TAG_MAX_HOLD_SCONDS, 0f); }
        }

        public float avg_interval_sec
        {
            get { return this.ParseTag(TAG_AVG_INT_SEC, 0f); }
        }

        public int avg_type
        {
            get { return this.ParseTag(TAG_AVG_TYPE, 0); }
        }

        public int ellapsed_time
        {
            get { return this.ParseTag(TAG_ELLAPSED_MEASURE_SEC, 0); }
        }

        /// <summary>
        /// Casts the raw integer straight to the enum without checking that it is defined. An
        /// unknown code therefore comes through as an unnamed EmData.Field value, and the same
        /// holds for the other direct casts below.
        /// </summary>
        public EmData.Field field
        {
            get { return (EmData.Field)this.ParseTag(TAG_FIELD, 0); }
        }

        public EmData.Filtering filtering
        {
            get { return (EmData.Filtering)this.ParseTag(TAG_FIELD_TYPE, 0); }
        }

        public Probes.SamplingMode sampling_mode
        {
            get { return (Probes.SamplingMode)this.ParseTag(TAG_SPATIAL_AVG, -1); }
        }

        public Probes.DataType data_type
        {
            get { return (Probes.DataType)this.ParseTag(TAG_DATA_TYPE, -1); }
        }

        public float log_interval_seconds
        {
            get { return this.ParseTag(TAG_LOG_INT_SEC, 0f); }
        }

        public int measurement_time_sec
        {
            get { return this.ParseTag(TAG_MEASUREMENT_TIME_SEC, 0); }
        }

        public FieldUnits.Units display_units
        {
            get { return (FieldUnits.Units)this.ParseTag(TAG_DISPLAY_UNITS, 0); }
        }

        public int probe_gain
        {
            get { return this.ParseTag(TAG_PROBE_GAIN, -2); }
        }

        /// <summary>
        /// The fallback handed to ParseTag here is 59, and it is cast to Limit.Id unchecked like
        /// the raw value.
        /// </summary>
        public Limit.Id probe_limit
        {
            get { return (Limit.Id)this.ParseTag(TAG_REF_LIMIT, 59); }
        }

        public WP10_common.Filter probe_filter
        {
            get
            {
                int sel_filter = this.ParseTag(TAG_PROBE_FILTER, -1);
                WP10_common.Filter sel_probe_filter;

                switch (sel_filter)
                {
                    case 1: sel_probe_filter = WP10_common.Filter.hz1; break;
                    case 10: sel_probe_filter = WP10_common.Filter.hz10; break;
                    case 25: sel_probe_filter = WP10_common.Filter.hz25; break;
                    case 100: sel_probe_filter = WP10_common.Filter.hz100; break;
                    default: sel_probe_filter = WP10_common.Filter.NA; break;
                }

                return sel_probe_filter;
            }
        }

        public Probes.Span probe_span
        {
            get
            {
                int sel_span = this.ParseTag(TAG_PROBE_SPAN, -1);
                Probes.Span sel_probe_span;

                switch (sel_span)
                {
                    case 40: sel_probe_span = Probes.Span.SP40kHz; break;
                    case 400: sel_probe_span = Probes.Span.SP400kHz; break;
                    case 4000: sel_probe_span = Probes.Span.SP4MHz; break;
                    case 40000: sel_probe_span = Probes.Span.SP40MHz; break;
                    case 400000: sel_probe_span = Probes.Span.SP400MHz; break;
                    default: sel_probe_span = Probes.Span.Auto; break;
                }

                return sel_probe_span;
            }
        }

        /// <summary>
        /// Codes are 0 NA, 1 low and 2 med.
        /// </summary>
        public WP10_common.FFTAvg FFTavg
        {
            get
            {
                int sel_fft_avg = this.ParseTag(TAG_FFT_AVG, -1);
                WP10_common.FFTAvg sel_fftavg;

                switch (sel_fft_avg)
                {
                    case 0: sel_fftavg = WP10_common.FFTAvg.NA; break;
                    case 1: sel_fftavg = WP10_common.FFTAvg.low; break;
                    case 2: sel_fftavg = WP10_common.FFTAvg.med; break;
                    // Unlike the filter and span mappings, every other value, including the -1
                    // fallback and out-of-range codes such as 7, maps to high rather than to a
                    // not-available member.
                    default: sel_fftavg = WP10_common.FFTAvg.high; break;
                }

                return sel_fftavg;
            }
        }

        /// <summary>
        /// Uses the long overload with fallback -1L, so frequencies beyond the int range can be
        /// held.
        /// </summary>
        public long working_freq_hz
        {
            get { return this.ParseTag(TAG_WORK_FREQ, -1L); }
        }

        public bool correction_factors_on
        {
            get { return this.ParseTag(TAG_CF_ON, false); }
        }

        public bool calc_limit_use_lowest_point
        {
            get { return this.ParseTag(TAG_LIMIT_USE_LOWEST, false); }
        }

        public bool limit_is_calculated
        {
            get { return this.ParseTag(TAG_LIMIT_IS_CALCULATED, false); }
        }

        internal ReplyMeasureStatus(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Offset and noise results of a probe offset measurement. Unlike the other replies, it parses
    /// the XML itself in the constructor and keeps the parsed samples in a list.
    /// </summary>
    public class ReplyProbeOffsetMeasure : ReplyResult
    {
        private const String XPATH_OFFSET_INFO_NODE = "/reply/result/sample";
        private const String TAG_OFFSET = "offset";

        /// <summary>
        /// Filled once in the constructor, and never null after construction. The data getter hands
        /// out this same list, not a copy.
        /// </summary>
        private List<OffsetData> _offsets;
        public List<OffsetData> data
        {
            get { return _offsets; }
        }

        /// <summary>
        /// One sample per gain. A stored sample always has gain &gt;= 0 and exactly three offset
        /// and three noise values, because the constructor drops anything else.
        /// </summary>
        public struct OffsetData
        {
            public int gain;
            public float[] offset_mV;
            public float[] noise_mV;
        }

        /// <summary>
        /// The base constructor runs first. Parsing only happens when the reply is a result reply
        /// whose XML matches this reply type; otherwise _offsets stays empty.
        /// </summary>
        internal ReplyProbeOffsetMeasure(XmlReply xml_reply)
            : base(xml_reply)
        {
            // Scratch buffer reused for every three-value parse. Each parse copies its three
            // entries into a new array, so stored samples never share this buffer.
            float[] float_results = new float[3];

            this._offsets = new List<OffsetData>();

            if (this.is_result_reply && Reply.XmlMatchesReplyType(this.my_xml_doc, this.GetType()))
            {
                // Each node at /reply/result/sample becomes at most one OffsetData.
                this.my_xml_data_nodes = this.my_xml_doc.SelectNodes(XPATH_OFFSET_INFO_NODE);

                foreach (XmlNode sample_node in this.my_xml_data_nodes)
                {
                    // Starts invalid, with gain -1 and empty arrays, so a sample missing any part
                    // fails the check at the end of the loop.
                    OffsetData offset_data;
                    offset_data.gain = -1;
                    offset_data.offset_mV = new float[0];
                    offset_data.noise_mV = new float[0];

                    foreach (XmlNode child_node in sample_node.ChildNodes)
                    {
                        int temp_gain;
                        String[] temp_strings;

                        // Child names are matched case-sensitively. If a child name repeats, the
                        // later child overwrites the earlier value.
                        if (String.Compare(child_node.Name, "gain") == 0 && Int32.TryParse(child_node.InnerXml, out temp_gain))
                        {
                            offset_data.gain = temp_gain;
                        }
                        else if (String.Compare(child_node.Name, "offsets_mV") == 0 && child_node.InnerXml.Contains(';'))
                        {
                            // Requires a ';' in the text and exactly three parts; "1;2" or
                            // "1;2;3;4" leave offset_mV empty, which drops the whole sample.
                            temp_strings = child_node.InnerXml.Split(';');
                            if (temp_strings.Length == 3)
                            {
                                for (int index = 0; index < 3; ++index)
                                {
                                    // Parses with the invariant culture, so '.' is always the
                                    // decimal point. A part that fails to parse becomes
                                    // Single.MaxValue instead of dropping the sample; "1.5;x;-0.2"
                                    // gives {1.5, MaxValue, -0.2}.
                                    if (!Single.TryParse(temp_strings[index], NumberStyles.Float, CultureInfo.InvariantCulture, out float_results[index]))
                                    {
                                        float_results[index] = Single.MaxValue;
                                    }
                                }
                                offset_data.offset_mV = new float[] { float_results[0], float_results[1], float_results[2] };
                            }
                        }
                        else if (String.Compare(child_node.Name, "noise_mV") == 0)
                        {
                            // There is no ';' pre-check here, but text without ';' splits into one
                            // part and fails the length check, so the outcome matches the offsets
                            // branch.
                            temp_strings = child_node.InnerXml.Split(';');
                            if (temp_strings.Length == 3)
                            {
                                for (int index = 0; index < 3; ++index)
                                {
                                    if (!Single.TryParse(temp_strings[index], NumberStyles.Float, CultureInfo.InvariantCulture, out float_results[index]))
                                    {
                                        float_results[index] = Single.MaxValue;
                                    }
                                }
                                offset_data.noise_mV = new float[] { float_results[0], float_results[1], float_results[2] };
                            }
                        }
                    }
                    // Only complete samples are kept. A sample with a negative or unparsable gain
                    // is dropped even when its offsets and noise are valid.
                    if (offset_data.gain >= 0 && offset_data.offset_mV.Length == 3 && offset_data.noise_mV.Length == 3)
                    {
                        this._offsets.Add(offset_data);
                    }
                }
            }
        }

        /// <summary>
        /// Lists every offset line first, then every noise line, in the order the samples appeared
        /// in the reply.
        /// </summary>
        public override string ToString()
        {
            StringBuilder string_builder = new StringBuilder();

            if (this._offsets.Count > 0)
            {
                string_builder.Append("Offset:" + Environment.NewLine);
                foreach (OffsetData offset_data in this._offsets)
                {
                    // Offsets show at least three and at most six decimals: 1.5 prints as "1.500"
                    // and 0.123456789 as "0.123457". The label is "OFF" followed by the gain, e.g.
                    // "OFF2". Indexes 0 to 2 cannot go out of range, because only samples with
                    // three values were stored.
                    string_builder.Append(offset_data.offset_mV[0].ToString("0.000###", CultureInfo.InvariantCulture) + '\t' + offset_data.offset_mV[1].ToString("0.000###", CultureInfo.InvariantCulture) + '\t' + offset_data.offset_mV[2].ToString("0.000###", CultureInfo.InvariantCulture) + "\tmV" + '\t' + "OFF" + offset_data.gain);
                    string_builder.Append(Environment.NewLine);
                }
                string_builder.Append("Noise:" + Environment.NewLine);
                foreach (OffsetData offset_data in this._offsets)
                {
                    // Noise is rounded to two decimals, so 0.456 prints as "0.46", and is labelled
                    // "Noise" plus the gain.
                    string_builder.Append(offset_data.noise_mV[0].ToString("0.00", CultureInfo.InvariantCulture) + '\t' + offset_data.noise_mV[1].ToString("0.00", CultureInfo.InvariantCulture) + '\t' + offset_data.noise_mV[2].ToString("0.00", CultureInfo.InvariantCulture) + "\tmV" + '\t' + "Noise" + offset_data.gain);
                    string_builder.Append(Environment.NewLine);
                }
            }
            else
            {
                // Reached both when the reply held no sample nodes and when the constructor
                // skipped parsing because the reply type did not match.
                string_builder.Append("A valid reply was received but it contained no offset data. It is probably a firmware error in the device.");
            }

            return string_builder.ToString();
        }
    }

    /// <summary>
    /// Per-axis calibration sample: signal and noise voltages for X, Y and Z, plus RMS values per
    /// axis and in total.
    /// </summary>
    public class ReplyProbeSampleCalibGet : ReplyResultDefaultConstructor<ReplyProbeSampleCalibGet>
    {
        private const String TAG_V_X = "v_x";
        private const String TAG_V_Y = "v_y";
        private const String TAG_V_Z = "v_z";
        private const String TAG_N_X = "n_x";
        private const String TAG_N_Y = "n_y";
        private const String TAG_N_Z = "n_z";
        private const String TAG_RMS_T = "rms_t";
        private const String TAG_RMS_X = "rms_x";
        private const String TAG_RMS_Y = "rms_y";
        private const String TAG_RMS_Z = "rms_z";

        /// <summary>
        /// Each read builds a new ProbeVoltages from the three axis tags, read as millivolts. A
        /// missing tag can yield its 0 fallback for that axis.
        /// </summary>
        public ProbeVoltages voltage
        {
            get
            {
                return new ProbeVoltages(this.ParseTag(TAG_V_X, 0f), this.ParseTag(TAG_V_Y, 0f), this.ParseTag(TAG_V_Z, 0f), Voltage.Unit.mV);
            }
        }

        public ProbeVoltages noise
        {
            get
            {
                return new ProbeVoltages(this.ParseTag(TAG_N_X, 0f), this.ParseTag(TAG_N_Y, 0f), this.ParseTag(TAG_N_Z, 0f), Voltage.Unit.mV);
            }
        }

        public float rms_total
        {
            get { return this.ParseTag(TAG_RMS_T, 0f); }
        }

        public float rms_x
        {
            get { return this.ParseTag(TAG_RMS_X, 0f); }
        }

        public float rms_y
        {
            get { return this.ParseTag(TAG_RMS_Y, 0f); }
        }

        public float rms_z
        {
            get { return this.ParseTag(TAG_RMS_Z, 0f); }
        }


        internal ReplyProbeSampleCalibGet(XmlReply xml_reply)
            : base(xml_reply)
        {
        }

        /// <summary>
        /// Each line reads the voltage and noise properties again, so six ProbeVoltages objects are
        /// built and their tags parsed again just for this text.
        /// </summary>
        public override string ToString()
        {
			StringBuilder sb = new StringBuilder();
			sb.Append("ReplyProbeSampleCalibGet: ");
			sb.Append(Environment.NewLine);
			// String.Format without a culture formats the floats with the current culture, so the
			// decimal separator can differ from the invariant formatting used in
			// ReplyProbeOffsetMeasure.
			sb.Append(String.Format("Total: {0}", this.rms_total));
			sb.Append(Environment.NewLine);
			sb.Append(String.Format("X: {0} / Signal {1} / Noise {2}", this.rms_x, this.voltage.x, this.noise.x));
			sb.Append(Environment.NewLine);
			sb.Append(String.Format("Y: {0} / Signal {1} / Noise {2}", this.rms_y, this.voltage.y, this.noise.y));
			sb.Append(Environment.NewLine);
			sb.Append(String.Format("Z: {0} / Signal {1} / Noise {2}", this.rms_z, this.voltage.z, this.noise.z));
			sb.Append(Environment.NewLine);
			return sb.ToString();
        }
    }
}
