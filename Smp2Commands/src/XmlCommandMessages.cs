using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Physics;
using static Physics.Geometry;
using static Physics.EmData;
using System.Xml;
using ProbeSpecs;


namespace Smp2Commands
{
#region CommandsClaases

    /// <summary>
    /// Class to represent the XML command 'SET_MEAS_CONF'
    /// </summary>
    public class CommandSetMeasureConf : Command
    {
        public const string CMD_STR = "SET_MEAS_CONF";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="meas_time_sec">The measuring time, in seconds, to be set for future measurements.</param>
        /// <param name="log_interval_ms">The interval, in milliseconds, between measurement logs, to be set for future measurements.</param>
        /// <param name="sampling_mode">The sampling mode to be set for future measurements.</param>
        /// <param name="average_type">The type of average to be set for future measurements.</param>
        /// <param name="avg_interval_ms">The average time, in milliseconds, to be set for future measurements.</param>
        /// <param name="timeout_msec">The time out, in millisecond, to get a reply from the probe, once this command was sent.</param>
        public CommandSetMeasureConf(int meas_time_sec, int log_interval_ms, Probes.SamplingMode sampling_mode, Probes.AvgType average_type, int avg_interval_ms, int timeout_msec = 2000)
            :base(CMD_STR, timeout_msec)
        {
            this.SetParameter("meas_time_s", meas_time_sec.ToString());
            this.SetParameter("log_interval_ms", log_interval_ms.ToString());
            // Enums are sent as their integer values. Reordering or renumbering AvgType or
            // SamplingMode changes what the device receives.
            this.SetParameter("avg_type", ((int) average_type).ToString());
            this.SetParameter("avg_interval_ms", avg_interval_ms.ToString());
            this.SetParameter("sampling_mode", ((int)sampling_mode).ToString());

        }

    }

    /// <summary>
    /// Class to represent the XML command 'DELETE_MEASURE'
    /// </summary>
    public class CommandDeleteMeasure : Command
    {
        public const string CMD_STR = "DELETE_MEASURE";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="measure_id">The id of the measurement to be deleted</param>
        /// <param name="timeout_msec">The time out, in millisecond, to get a reply from the probe, once this command was sent.</param>
        public CommandDeleteMeasure(long measure_id, int timeout_msec = 30000) :
            base(CMD_STR, timeout_msec)
        {
            // The id is sent as decimal text. The 30 s default timeout allows for the deletion
            // taking some time on the device.
            SetParameter("meas_id", measure_id.ToString());
        }
    }

    /// <summary>
    /// Class to represent the XML command 'GET_PROBE_TEMP'
    /// </summary>
    public class CommandProbeGetTemperature : Command
    {
        public const string CMD_STR = "GET_PROBE_TEMP";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="timeout_msec">The time out, in millisecond, to get a reply from the probe, once this command was sent.</param>
        public CommandProbeGetTemperature(int timeout_msec = 3000) :
            base(CMD_STR, timeout_msec)
        {
        }
    }


    /// <summary>
    /// Class to represent the XML command 'SET_FIELD_STATIC_VARIABLE'
    /// </summary>
    public class CommandFilteringSet : Command
    {
        public const string CMD_STR = "SET_FIELD_STATIC_VARIABLE";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="field_type">The filtering type to be selected.</param>
        /// <param name="timeout_msec">The time out, in millisecond, to get a reply from the probe, once this command was sent.</param>
        public CommandFilteringSet(Filtering field_type, int timeout_msec) :
            base(CMD_STR, timeout_msec)
        {
            string field;
            switch (field_type)
            {
                case Filtering.GND:
                    field = "GND";
                    break;
                case Filtering.STATIC:
                    field = "STATIC";
                    break;
                case Filtering.VARIABLE:
                    field = "VARIABLE";
                    break;
                case Filtering.STATIC_VARIABLE:
                    field = "STATIC_VARIABLE";
                    break;
                // An unknown enum value is still sent, as the text "ERROR".
                default:
                    field = "ERROR";
                    break;
            }
            SetParameter("field_type", field);
        }
    }

    /// <summary>
    /// Class to represent the XML command 'EXP400K_OFFSET_BOARD_SET'
    /// </summary>
    public class CommandExp400kSetOffsetBoard : Command
    {
        public const string CMD_STR = "EXP400K_OFFSET_BOARD_SET";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x">The x component of the offset board vector.</param>
        /// <param name="y">The y component of the offset board vector.</param>
        /// <param name="z">The z component of the offset board vector.</param>
        /// <param name="timeout_msec">The time out, in millisecond, to get a reply from the probe, once this command was sent.</param>
        public CommandExp400kSetOffsetBoard(double x, double y, double z, int timeout_msec = 5000) :
            base(CMD_STR, timeout_msec)
        {
            // The doubles are formatted with the invariant culture, so the decimal separator sent
            // does not depend on the machine's locale.
            this.SetParameter("x", x.ToString(System.Globalization.CultureInfo.InvariantCulture));
            this.SetParameter("y", y.ToString(System.Globalization.CultureInfo.InvariantCulture));
            this.SetParameter("z", z.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Class to represent the XML command 'BEEP'
    /// </summary>
    public class CommandBeep : Command
    {
        public const string CMD_STR = "BEEP";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="num_beeps">The number of beeps to be audible by the device.</param>
        /// <param name="freq">The frequency tone of the beep.</param>
        /// <param name="ms_on">The beep length in milliseconds.</param>
        /// <param name="ms_off">The time between each beep in milliseconds.</param>
        /// <param name="timeout_msec">The time out, in millisecond, to get a reply from the probe, once this command was sent.</param>
        public CommandBeep(int num_beeps, int freq, int ms_on, int ms_off, int timeout_msec = 2000)
            : base(CMD_STR, timeout_msec)
        {
            this.SetParameter("num_beeps", num_beeps.ToString());
            this.SetParameter("freq", freq.ToString());
            this.SetParameter("ms_on", ms_on.ToString());
            this.SetParameter("ms_off", ms_off.ToString());
        }
    }


    /// <summary>
    /// Class to represent the XML command 'GET_FFT'
    /// </summary>
    public class CommandFftGet : Command
    {
        public const string CMD_STR = "GET_FFT";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="timeout_msec">The time out, in millisecond, to get a reply from the probe, once this command was sent.</param>
        /// <remarks>
        /// On the serial line, the command looks like this:
        /// '&lt;cmd name='get_fft'&gt;&lt;fft_axis type='axis'&gt;t&lt;/fft_axis&gt;&lt;/cmd&gt;'
        /// </remarks>
        public CommandFftGet(int timeout_msec = 1500)
            : base(CMD_STR, timeout_msec)
        {
        }
        public CommandFftGet(Axis fft_axis, int timeout_msec = 1500)
            : base(CMD_STR, timeout_msec)
        {
            // An axis outside T, X, Y and Z sets no fft_axis parameter, so the command goes out
            // the same way as with the parameterless constructor.
            switch (fft_axis)
            {
                case Axis.T:
                    SetParameter("fft_axis", "t");
                    break;
                case Axis.X:
                    SetParameter("fft_axis", "x");
                    break;
                case Axis.Y:
                    SetParameter("fft_axis", "y");
                    break;
                case Axis.Z:
                    SetParameter("fft_axis", "z");
                    break;
            }
        }
    }

    /// <summary>
    /// Class to represent the XML command 'EXP400K_OFFSET_CALC_STATUS'
    /// </summary>
    public class CommandProbeAutozeroWphStatus : Command
    {
        public const string CMD_STR = "EXP400K_OFFSET_CALC_STATUS";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="timeout_msec">The time out, in millisecond, to get a reply from the probe, once this command was sent.</param>
        public CommandProbeAutozeroWphStatus(int timeout_msec = 1000)
            : base(CMD_STR, timeout_msec)
        {
        }
    }

    /// <summary>
    /// Class to represent the XML command 'EXP400K_OFFSET_CALC_START'
    /// </summary>
    public class CommandProbeAutozeroWphStart : Command
    {
        public const string CMD_STR = "EXP400K_OFFSET_CALC_START";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="timeout_msec">The time out, in millisecond, to get a reply from the probe, once this command was sent.</param>
        public CommandProbeAutozeroWphStart(int timeout_msec = 1000)
            : base(CMD_STR, timeout_msec)
        {
        }
    }


    /// <summary>
    /// Class to represent the XML command 'LCD_MODEL_SET'
    /// </summary>
    public class CommandLcdModelSet : Command
    {
        public const string CMD_STR = "LCD_MODEL_SET";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="model">The LCD model to be set.</param>
        /// <param name="timeout_msec">The time out, in millisecond, to get a reply from the probe, once this command was sent.</param>
        public CommandLcdModelSet(int model, int timeout_msec = 2000)
            : base(CMD_STR, timeout_msec)
        {
            this.SetParameter("lcd_model", model.ToString());
        }
    }


    /// <summary>
    /// Class to represent the XML command 'TAKE_NAP'
    /// </summary>
    public class CommandTakeNap : Command
    {
        public const string CMD_STR = "TAKE_NAP";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="length_s">The length of the nap in seconds.</param>
        /// <param name="timeout_msec">The time out, in millisecond, to get a reply from the probe, once this command was sent.</param>
        public CommandTakeNap(int length_s, int timeout_msec = 5000)
            : base(CMD_STR, timeout_msec)
        {
            this.SetParameter("length_s", length_s.ToString());
        }
    }


    /// <summary>
    /// Class to represent the XML command 'ECHO'
    /// </summary>
    public class CommandEcho : Command
    {
        public const string CMD_STR = "ECHO";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="msg">The string to be echoed by the device.</param>
        /// <param name="timeout_msec">The time out, in millisecond, to get a reply from the probe, once this command was sent.</param>
        public CommandEcho(string msg, int timeout_msec = 2000)
            : base(CMD_STR, timeout_msec)
        {
            // The message is passed through unchanged. ReplyEcho.echoed_msg returns it for
            // comparison.
            this.SetParameter("msg", msg);
        }
    }


    /// <summary>
    /// Class to represent the XML command 'RESET_UI'
    /// </summary>
    public class CommandResetUiStats : Command
    {
        public const string CMD_STR = "RESET_UI";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="timeout_msec">The time out, in millisecond, to get a reply from the probe, once this command was sent.</param>
        public CommandResetUiStats(int timeout_msec = 2000)
            : base(CMD_STR, timeout_msec)
        {
        }
    }


    /// <summary>
    /// Class to represent the XML command 'AUTOZERO_BB_STATUS'
    /// </summary>
    public class CommandProbeAutozeroBbStatus : Command
    {
        public const string CMD_STR = "AUTOZERO_BB_STATUS";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="timeout_msec">The time out, in millisecond, to get a reply from the probe, once this command was sent.</param>
        public CommandProbeAutozeroBbStatus(int timeout_msec = 1000)
            : base(CMD_STR, timeout_msec)
        {
        }
    }

    /// <summary>
    /// Class to represent the XML command 'READ_OFFSET'
    /// </summary>
    public class CommandProbeOffsetRead : Command
    {
        public const string CMD_STR = "READ_OFFSET";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="timeout_msec">The time out, in millisecond, to get a reply from the probe, once this command was sent.</param>
        public CommandProbeOffsetRead(int timeout_msec = 30000)
            : base(CMD_STR, timeout_msec)
        {
        }
    }

    /// <summary>
    /// Class to represent the XML command 'AUTOZERO_SET_INPUT'
    /// </summary>
    public class CommandProbeInputSet : Command
    {
        public const string CMD_STR = "AUTOZERO_SET_INPUT";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="state">The sensor input state to be set.</param>
        /// <param name="timeout_msec">The time out, in millisecond, to get a reply from the probe, once this command was sent.</param>
        public CommandProbeInputSet(Probes.SensorState state, int timeout_msec = 2000)
            : base(CMD_STR, timeout_msec)
        {
            // The device takes 1 for NOT_CONNECTED and 0 for every other state, so any state
            // besides NOT_CONNECTED is sent as 0.
            int value = 0;
            if (state == Probes.SensorState.NOT_CONNECTED)
            {
                value = 1;
            }
            this.SetParameter("input", value.ToString());
        }
    }

    /// <summary>
    /// Class to represent the XML command 'EXP400K_TEMP_AL'
    /// </summary>
    public class CommandExp400kGetTemperatureAlert : Command
    {
        public const string CMD_STR = "EXP400K_TEMP_AL";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="timeout_msec">The time out, in millisecond, to get a reply from the probe, once this command was sent.</param>
        public CommandExp400kGetTemperatureAlert(int timeout_msec = 2000)
            : base(CMD_STR, timeout_msec)
        {
        }
    }
#endregion
#region ReplyClasses
    /// <summary>
    /// Parses an XML reply to a particular EXP400K_TEMP_AL command.
    /// </summary>
    public class ReplyExp400kGetTemperatureAlert : ReplyResultDefaultConstructor<ReplyExp400kGetTemperatureAlert>
    {
        private const string TAG_TEMPERATURE_ALARM = "temp_al";

        /// <summary>
        /// The temperature alarminformation, as value of pin pulled down.
        /// </summary>
        public int temperature_alarm_pin
        {
            get
            {
                // A missing or unparsable tag gives -1.
                return base.ParseTag(TAG_TEMPERATURE_ALARM, -1);
            }
        }

        internal ReplyExp400kGetTemperatureAlert(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Parses an XML reply to a particular 'AUTOZERO_SET_INPUT' command.
    /// </summary>
    public class ReplyProbeInputSet : ReplyResultDefaultConstructor<ReplyProbeInputSet>
    {
        private const string TAG_SENSOR_STATE = "autozero_set_input";

        /// <summary>
        /// The 'AUTOZERO_SET_INPUT' information.
        /// </summary>
        public ProbeSpecs.Probes.SensorState sensor_state
        {
            get
            {
                ProbeSpecs.Probes.SensorState state = ProbeSpecs.Probes.SensorState.INVALID;
                // A missing or unparsable tag falls back to 2. Any value other than 0 or 1 maps to
                // INVALID.
                int sensor_state = base.ParseTag(TAG_SENSOR_STATE, 2);
                // The reply uses the same encoding as CommandProbeInputSet sends: 1 means not
                // connected and 0 means connected.
                if (sensor_state == 1)
                {
                    state = ProbeSpecs.Probes.SensorState.NOT_CONNECTED;
                }
                else if (sensor_state == 0)
                {
                    state = ProbeSpecs.Probes.SensorState.CONNECTED;
                }
                else
                {
                    state = ProbeSpecs.Probes.SensorState.INVALID;
                }
                return state;
            }
        }

        internal ReplyProbeInputSet(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Parses an XML reply file to a particular READ_OFFSET command.
    /// </summary>
    public class ReplyProbeOffsetRead : ReplyResult
    {
        public struct OffsetData
        {
            public int gain;
            public double[] offset_mV;
        };

        private const string XPATH_OFFSET_INFO_NODE = "/reply/result/sample";

        private List<OffsetData> _offsets;

        /// <summary>
        /// A list of offset data.
        /// </summary>
        public List<OffsetData> data { get { return _offsets; } }

        internal ReplyProbeOffsetRead(XmlReply xml_reply)
            : base(xml_reply)
        {
            // Scratch buffer for the three parsed offsets of the current sample. It is reused
            // across samples, so line 518 copies its values into a fresh array rather than storing
            // this array in the list.
            double[] offset_data_temp = new double[3];
            _offsets = new List<OffsetData>();
            // Samples are read only when the base class accepts the reply as a result and its XML
            // matches this reply type. Otherwise data stays as an empty list, never null.
            if (base.is_result_reply && Reply.XmlMatchesReplyType(my_xml_doc, this.GetType()))
            {

                my_xml_data_nodes = my_xml_doc.SelectNodes(XPATH_OFFSET_INFO_NODE);
                int temp_gain;
                OffsetData temp_data;
                foreach (System.Xml.XmlNode node in my_xml_data_nodes)
                {
                    // Reset both fields for every sample node. A sample keeps the -1 gain or the
                    // empty array when its child is missing or unparsable, and then fails the
                    // check before it is added.
                    temp_data.gain = -1;
                    temp_data.offset_mV = new double[0];
                    foreach (System.Xml.XmlNode child_node in node.ChildNodes)
                    {
                        if (string.Compare(child_node.Name, "gain") == 0 && int.TryParse(child_node.InnerXml, out temp_gain))
                        {
                            temp_data.gain = temp_gain;
                        }
                        else if (string.Compare(child_node.Name, "offsets_mV") == 0 && child_node.InnerXml.Contains(';'))
                        {
                            string[] offset_s = child_node.InnerXml.Split(';');
                            // Exactly three fields are required. "1.2;3.4" or "1;2;3;4" leaves
                            // offset_mV empty and the whole sample is dropped.
                            if (offset_s.Length == 3)
                            {
                                for(int i = 0; i < 3 ; i++)
                                {
                                    // Offsets are parsed with the invariant culture, so "0.125"
                                    // reads the same on a machine whose locale uses a decimal
                                    // comma.
                                    if (!double.TryParse(offset_s[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out offset_data_temp[i]))
                                    {
                                        // An unparsable field does not drop the sample. It is
                                        // stored as double.MaxValue, so "1.5;abc;2" yields offsets
                                        // {1.5, MaxValue, 2}.
                                        offset_data_temp[i] = double.MaxValue;
                                    }
                                }
                                temp_data.offset_mV = new double[3] { offset_data_temp[0], offset_data_temp[1], offset_data_temp[2] };;
                            }
                        }
                    }
                    // Only samples with a non-negative gain and three offsets are kept. A reply
                    // whose samples all fail this check gives an empty list, and ToString then
                    // reports no offset data.
                    if(temp_data.gain >= 0 && temp_data.offset_mV.Length == 3)
                    {
                        _offsets.Add(temp_data);
                    }
                }
            }


        }

        /// <summary>
        /// Returns a string with one line per gain, holding the three offsets in mV followed by the gain.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if(_offsets.Count > 0)
            {
                sb.Append("Offset:" + Environment.NewLine);
                foreach(OffsetData offset in _offsets)
                {
                    // One line per sample: the three offsets, a tab, "mV", and then "OFF" joined
                    // directly to the gain. For example, gain 2 with offsets {0.1, -0.25, 1.5}
                    // gives "0.100\t-0.250\t1.500\tmV\tOFF2". The format "0.000###" always shows
                    // at least three and at most six decimals.
                    sb.Append(offset.offset_mV[0].ToString("0.000###", System.Globalization.CultureInfo.InvariantCulture) + "\t" + offset.offset_mV[1].ToString("0.000###", System.Globalization.CultureInfo.InvariantCulture) + "\t" + offset.offset_mV[2].ToString("0.000###", System.Globalization.CultureInfo.InvariantCulture) + "\tmV\tOFF" + offset.gain.ToString());
                    sb.Append(Environment.NewLine);
                }
            }
            else
            {
                sb.Append("A valid reply was received but it contained no offset data. It is probably a firmware error in the device.");
            }

            return sb.ToString();
        }
    }

    /// <summary>
    /// Parses an XML reply to a particular AUTOZERO_BB_STATUS command.
    /// </summary>
    public class ReplyProbeAutozeroBbStatus : ReplyResultDefaultConstructor<ReplyProbeAutozeroBbStatus>
    {
        private const string TAG_STATUS = "offset_bb_status";

        /// <summary>
        /// The autozero status.
        /// </summary>
        public ProbeSpecs.AutozeroStatus status
        {
            get
            {
                // A missing tag or an unknown string leaves the status as INVALID. The matching is
                // case-sensitive.
                ProbeSpecs.AutozeroStatus status = ProbeSpecs.AutozeroStatus.INVALID;
                switch (base.ParseTag(TAG_STATUS, string.Empty))
                {
                    case "idle":
                        status = ProbeSpecs.AutozeroStatus.IDLE;
                        break;
                    case "started":
                        status = ProbeSpecs.AutozeroStatus.STARTING;
                        break;
                    case "ongoing":
                        status = ProbeSpecs.AutozeroStatus.RUNNING;
                        break;
                    case "done":
                        status = ProbeSpecs.AutozeroStatus.DONE;
                        break;
                    case "error":
                        status = ProbeSpecs.AutozeroStatus.ERROR;
                        break;
                }
                return status;
            }
        }

        internal ReplyProbeAutozeroBbStatus(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Parses an XML reply file to a particular AUTOZERO_BB_START command.
    /// </summary>
    public class ReplyProbeAutozeroBbStart : ReplyResultDefaultConstructor<ReplyProbeAutozeroBbStart>
    {
        private const string TAG_STARTED = "offset_bb_start";

        /// <summary>
        /// The 'started' information.
        /// </summary>
        public bool started
        {
            get
            {
                return base.ParseTag(TAG_STARTED, false);
            }
        }

        internal ReplyProbeAutozeroBbStart(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    public class ReplyEcho : ReplyResultDefaultConstructor<ReplyEcho>
    {
        private const string TAG_MSG = "msg";

        /// <summary>
        /// Returns the string in the reply to a ECHO command.
        /// </summary>
        public string echoed_msg
        {
            get
            {
                string msg = string.Empty;
                // A missing msg tag gives an empty string rather than null.
                if (my_tagged_data.ContainsKey(TAG_MSG))
                {
                    msg = my_tagged_data[TAG_MSG];
                }
                return msg;
            }
        }



        internal ReplyEcho(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Parses an XML reply to a particular TAKE_NAP command.
    /// </summary>
    public class ReplyTakeNap : ReplyResultDefaultConstructor<ReplyTakeNap>
    {
        private const string TAG_NAP_LENGTH = "length_s";

        /// <summary>
        /// The length in seconds of the nap.
        /// </summary>
        public int length_s
        {
            get
            {
                return base.ParseTag(TAG_NAP_LENGTH, -1);
            }
        }



        internal ReplyTakeNap(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Parses an XML reply to a particular LCD_MODEL_SET command.
    /// </summary>
    public class ReplyLcdModelSet : ReplyResultDefaultConstructor<ReplyLcdModelSet>
    {
        private const string TAG_LCD_MODEL = "lcd_model";

        /// <summary>
        /// The LCD model that was successfully set.
        /// </summary>
        public int lcd_model
        {
            get
            {
                return base.ParseTag(TAG_LCD_MODEL, -1);
            }
        }

        

        internal ReplyLcdModelSet(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Parses an XML reply to a particular EXP400K_OFFSET_CALC_START command.
    /// </summary>
    public class ReplyProbeAutozeroWphStart : ReplyResultDefaultConstructor<ReplyProbeAutozeroWphStart>
    {
        private const string TAG_STARTED = "offset_start";

        /// <summary>
        /// The information about the start of the probe autozero.
        /// </summary>
        public bool started
        {
            get
            {
                return base.ParseTag(TAG_STARTED, false);
            }
        }

        internal ReplyProbeAutozeroWphStart(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Parses an XML reply to a particular EXP400K_OFFSET_CALC_STATUS command.
    /// </summary>
    public class ReplyProbeAutozeroWphStatus : ReplyResultDefaultConstructor<ReplyProbeAutozeroWphStatus>
    {
        private const string TAG_STATUS = "status";

        /// <summary>
        /// The autozero status.
        /// </summary>
        public ProbeSpecs.WP15.OffsetStatus status
        {
            get
            {
                // Any text not listed below, including a missing tag, maps to ERROR. The device
                // strings must match exactly, including the space in "OFFSET OK" and the
                // underscore in "RESULTS_DOUBTFUL".
                ProbeSpecs.WP15.OffsetStatus status = WP15.OffsetStatus.ERROR;
                switch (base.ParseTag(TAG_STATUS, string.Empty))
                {
                    case "RUNNING":
                        status = WP15.OffsetStatus.RUNNING;
                        break;
                    case "RESULTS_DOUBTFUL":
                        status = WP15.OffsetStatus.RESULT_DOUBTFUL;
                        break;
                    case "OFFSET OK":
                        status = WP15.OffsetStatus.OFFSET_OK;
                        break;
                    case "PENDING":
                        status = WP15.OffsetStatus.PENDING;
                        break;
                    case "NOT_AVAILABLE":
                        status = WP15.OffsetStatus.NOT_AVAILABLE;
                        break;
                }
                return status;
            }
        }

        internal ReplyProbeAutozeroWphStatus(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Parses an XML reply to a particular BEEP command.
    /// </summary>
    public class ReplyBeep : ReplyResultDefaultConstructor<ReplyBeep>
    {
        private const string TAG_NUM_BEEPS = "num_beeps";

        /// <summary>
        /// The number of beeps audibled by the device.
        /// </summary>
        public int num_beeps
        {
            get
            {
                return base.ParseTag(TAG_NUM_BEEPS, -1);
            }
        }
        internal ReplyBeep(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Parses an XML reply to a particular 'EXP400K_OFFSET_BOARD_SET' command.
    /// </summary>
    public class ReplyExp400kSetOffsetBoard : ReplyResultDefaultConstructor<ReplyExp400kSetOffsetBoard>
    {
        private const string TAG_X = "x";
        private const string TAG_Y = "y";
        private const string TAG_Z = "z";

        /// <summary>
        /// The offset board vector.
        /// </summary>
        public float x { get { return base.ParseTag(TAG_X, -1f); } }
        /// <summary>
        /// The offset board vector.
        /// </summary>
        public float y { get { return base.ParseTag(TAG_Y, -1f); } }
        /// <summary>
        /// The offset board vector.
        /// </summary>
        public float z { get { return base.ParseTag(TAG_Z, -1f); } }

        internal ReplyExp400kSetOffsetBoard(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Parses an XML reply to a particular 'SET_FIELD_STATIC_VARIABLE' command.
    /// </summary>
    public class ReplyFilteringSet : ReplyResultDefaultConstructor<ReplyFilteringSet>
    {
        private const string TAG_DESCR = "field_type";

        /// <summary>
        /// Returns the type of field used for the operations: static, variable or static_variable.
        /// </summary>
        public string selected_field
        {
            get
            {
                return base.ParseTag(TAG_DESCR, string.Empty);
            }
        }

        /// <summary>
        /// Return the selected filtering type.
        /// </summary>
        public Filtering field
        {
            get
            {
                // STATIC is returned both when the tag is missing and when its text matches none
                // of the four names, so a STATIC result does not prove the device reported STATIC.
                Filtering field = Filtering.STATIC;
                if (my_tagged_data.ContainsKey(TAG_DESCR))
                {
                    // Matching ignores case, so "static_variable" and "STATIC_VARIABLE" both map
                    // to STATIC_VARIABLE.
                    if (string.Compare(my_tagged_data[TAG_DESCR], "GND", true) == 0)
                    {
                        field = Filtering.GND;
                    }
                    else if (string.Compare(my_tagged_data[TAG_DESCR], "STATIC", true) == 0)
                    {
                        field = Filtering.STATIC;
                    }
                    else if (string.Compare(my_tagged_data[TAG_DESCR], "VARIABLE", true) == 0)
                    {
                        field = Filtering.VARIABLE;
                    }
                    else if (string.Compare(my_tagged_data[TAG_DESCR], "STATIC_VARIABLE", true) == 0)
                    {
                        field = Filtering.STATIC_VARIABLE;
                    }
                }
                return field;
            }
        }


        internal ReplyFilteringSet(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Parses an XML reply to a particular 'GET_PROBE_TEMP' command.
    /// </summary>
    public class ReplyProbeGetTemperature : ReplyResultDefaultConstructor<ReplyProbeGetTemperature>
    {
        private const string TAG_TEMPERATURE = "temp_C";

        /// <summary>
        /// Return the probe's temperature.
        /// </summary>
        public float probe_temperature_C { get { return base.ParseTag(TAG_TEMPERATURE, 0f); } }

        internal ReplyProbeGetTemperature(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }


    /// <summary>
    /// Parses an XML reply to a particular DELETE_MEASURE command.
    /// </summary>
    public class ReplyDeleteMeasure : ReplyResultDefaultConstructor<ReplyDeleteMeasure>
    {
        private const string TAG_MEASURE_ID = "meas_id";

        /// <summary>
        /// The id of the measurement deleted.
        /// </summary>
        public long measure_id
        {
            get
            {
                return base.ParseTag(TAG_MEASURE_ID, (long)-1);
            }
        }
        internal ReplyDeleteMeasure(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    public class ReplySetMeasureConf : ReplyResultDefaultConstructor<ReplySetMeasureConf>
    {
        private const string TAG_MEAS_TIME = "meas_time_s";
        private const string TAG_LOG_INTERVAL = "log_interval_ms";
        private const string TAG_AVG_INTERVAL = "avg_interval_ms";
        private const string TAG_SAMPLING_MODE = "sampling_mode";
        private const string TAG_AVG_TYPE = "avg_type";

        /// <summary>
        /// Get the measurement time in seconds.
        /// </summary>
        public int meas_time_s { get { return ParseTag(TAG_MEAS_TIME, -1); } }
        /// <summary>
        /// Get the log interval in milliseconds.
        /// </summary>
        public int log_interval_ms { get { return ParseTag(TAG_LOG_INTERVAL, -1); } }
        /// <summary>
        /// Get the average interval in milliseconds.
        /// </summary>
        public int avg_interval_ms { get { return ParseTag(TAG_AVG_INTERVAL, -1); } }
        /// <summary>
        /// Get the type of average that will be done over all samples.
        /// </summary>
        public Probes.AvgType avg_type { get { return (Probes.AvgType)ParseTag(TAG_AVG_TYPE, 2); } }
        /// <summary>
        /// Get the type of sampling.
        /// </summary>
        public Probes.SamplingMode sampling_mode { get { return (Probes.SamplingMode)ParseTag(TAG_SAMPLING_MODE, 2); } }





        internal ReplySetMeasureConf(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }


    /// <summary>
    /// Parses an XML reply to a particular GET_MEAS command.
    /// </summary>
    public class ReplyGetMeasureStats : ReplyResultDefaultConstructor<ReplyGetMeasureStats>
    {
        private const string TAG_MEASURE_ID = "meas_id";
        private const string TAG_RMS_MAX = "rms_max";
        private const string TAG_RMS_MIN = "rms_min";
        private const string TAG_RMS_AVG = "rms_avg";
		private const string TAG_RMS_AVG_MAX = "rms_avg_max";
        private const string TAG_PEAK_MAX = "peak_max";
        private const string TAG_PEAK_MIN = "peak_min";
        private const string TAG_LIMIT_INSTANT_MAX = "limit_instant_max_pc";
        private const string TAG_GPS_COUNT = "gps_count";
        private const string TAG_GPS_LOWEST_ID = "gps_lowest_id";
        private const string TAG_GPS_BEST_ID = "gps_best_id";
        private const string TAG_SAMPLES_COUNT = "samples_count";
        private const string TAG_SAMPLES_MIN_ID = "samples_min_id";

        /// <summary>
        /// The count fields default to 0 when absent. The id fields default to -1 so that "no
        /// entry" stays distinct from id 0.
        /// </summary>
        public long gps_num_samples { get { return this.ParseTag(TAG_GPS_COUNT, (long)0); } }
        public long gps_lowest_entry_id { get { return this.ParseTag(TAG_GPS_LOWEST_ID, (long)-1); } }
        public long gps_best_entry_id { get { return this.ParseTag(TAG_GPS_BEST_ID, (long)-1); } }
        public long samples_count { get { return this.ParseTag(TAG_SAMPLES_COUNT, (long)0); } }
        public long samples_lowest_entry_id { get { return this.ParseTag(TAG_SAMPLES_MIN_ID, (long)-1); } }

        /// <summary>
        /// Unlike the id fields below, a missing meas_id defaults to 0 rather than -1.
        /// </summary>
        public long measure_id { get { return this.ParseTag(TAG_MEASURE_ID, (long)0); } }
        /// <summary>
        /// Every statistic defaults to -1 when its tag is absent.
        /// </summary>
        public float rms_max { get { return this.ParseTag(TAG_RMS_MAX, -1f); } }
        public float rms_min { get { return this.ParseTag(TAG_RMS_MIN, -1f); } }
        public float rms_avg { get { return this.ParseTag(TAG_RMS_AVG, -1f); } }
		public float rms_avg_max { get { return this.ParseTag(TAG_RMS_AVG_MAX, -1f); } }
        public float peak_max { get { return this.ParseTag(TAG_PEAK_MAX, -1f); } }
        public float peak_min { get { return this.ParseTag(TAG_PEAK_MIN, -1f); } }
        public float limit_instant_max_pc { get { return this.ParseTag(TAG_LIMIT_INSTANT_MAX, -1f); } }



        internal ReplyGetMeasureStats(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Parses an XML reply to a particular LCD_INFO_GET command.
    /// </summary>
    public class ReplyLcdInfoGet : ReplyResultDefaultConstructor<ReplyLcdInfoGet>
    {
        private const string TAG_IS_AUTO = "is_auto";
        private const string TAG_LEVEL_PERCENT = "level_percent";
        private const string TAG_LCD_MODEL = "lcd_model";

        /// <summary>
        /// Check if the backlight of the probe is automated or not.
        /// </summary>
        public bool is_automatic { get { return this.ParseTag(TAG_IS_AUTO, true); } }

        /// <summary>
        /// The backlight level percentage. 0% is the lowest, 100% the highest.
        /// </summary>
        public int level_percent { get { return ParseTag(TAG_LEVEL_PERCENT, -1); } }

        /// <summary>
        /// The model associated with the LCD driver.
        /// </summary>
        public int lcd_model { get { return this.ParseTag(TAG_LCD_MODEL, -1); } }

        internal ReplyLcdInfoGet(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Parses an XML reply to a particular SET_UI_CURSOR command.
    /// </summary>
    public class ReplySetUiCursor : ReplyResultDefaultConstructor<ReplySetUiCursor>
    {
        private const string TAG_BIN = "cursor_bin";

        /// <summary>
        /// The FFT bin position selected.
        /// </summary>
        public int selected_bin { get { return ParseTag(TAG_BIN, -1); } }


        internal ReplySetUiCursor(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }

    /// <summary>
    /// Parses an XML reply to a particular GET_PROBE_FEED_VOLTS command.
    /// </summary>
    public class ReplyGetProbeFeedVolts : ReplyResultDefaultConstructor<ReplyGetProbeFeedVolts>
    {
        private const string TAG_V_PLUS = "v5_plus";
        private const string TAG_V_MINUS = "v5_minus";

        /// <summary>
        /// The information about the feed volts measurement.
        /// </summary>
        public Voltage v5_plus { get { return new Voltage((double)base.ParseTag(TAG_V_PLUS, -1f), Voltage.Unit.V); } }

        /// <summary>
        /// The information about the feed volts measurement.
        /// </summary>
        public Voltage v5_minus { get { return new Voltage((double)base.ParseTag(TAG_V_MINUS, -1f), Voltage.Unit.V); } }


        internal ReplyGetProbeFeedVolts(XmlReply xml_reply)
            : base(xml_reply)
        {
        }
    }




#endregion
}
