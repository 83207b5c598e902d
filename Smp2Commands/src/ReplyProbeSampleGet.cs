/*
 * Reads a probe measurement reply: the result's data nodes become tags for field values (RMS and
 * peak per axis and in total, and the average), the unit, a GPS fix, status flags and a system
 * tick, all parsed on each access. When an fft element is present, the constructor also reads its
 * axis and its points into a frequency range and a value list, which spectrum packages into a
 * Spectrum.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Globalization;
using System.Linq;

using Physics;

namespace Smp2Commands
{
    public class ReplyProbeSampleGet : ReplyResult, IReplySampleData
    {
        private const string TAG_FIELD_TYPE = "field_type";
        private const string TAG_UNIT = "unit";
        private const string TAG_VALUE = "value";
        private const string TAG_VALUE_X = "x";
        private const string TAG_VALUE_Y = "y";
        private const string TAG_VALUE_Z = "z";
        private const string TAG_VALUE_AVG = "avg";
        private const string TAG_GPS_LAT = "gps_lat_deg";
        private const string TAG_GPS_LON = "gps_lon_deg";
        private const string TAG_GPS_PDOP = "gps_pdop";
        private const string TAG_GPS_HEIGHT = "gps_height";
        private const string TAG_F_CURSOR = "f_cursor";
        private const string TAG_FFT = "fft";
        private const string TAG_VALUE_PEAK = "peak";
        private const string TAG_VALUE_PEAK_X = "px";
        private const string TAG_VALUE_PEAK_Y = "py";
        private const string TAG_VALUE_PEAK_Z = "pz";
        private const string TAG_SYS_TICK = "sys_tick";
        private const string TAG_MSG = "msg";
        private const string TAG_PROBE_GAIN_CHANGED = "probe_gain_changed";
        private const string TAG_PROBE_OVERRANGE = "probe_overrange";
        /// <summary>
        /// Stays NONE when there is no fft element or its axis text is not recognised, which makes
        /// has_fft false.
        /// </summary>
        private Geometry.Axis _fft_axis = Geometry.Axis.NONE;
        private List<double> _fft = null;
        /// <summary>
        /// -1 marks that no FFT point has been parsed yet; see ParseFFTPoint.
        /// </summary>
        private double _fft_start_hz = -1.0;
        private double _fft_end_hz = -1.0;

        public bool probe_gain_changed
        {
            // Any nonzero integer counts as set, and absent or non-integer text gives false.
            get { return ParseTag(TAG_PROBE_GAIN_CHANGED, 0) != 0; }
        }

        public bool probe_overrange
        {
            get { return ParseTag(TAG_PROBE_OVERRANGE, 0) != 0; }
        }

        public int field_type
        {
            get { return ParseTag(TAG_FIELD_TYPE, 0); }
        }

        public FieldUnits.Units unit
        {
            // An absent or unparseable unit tag casts 0 to the enum.
            get { return (FieldUnits.Units)value_unit_int; }
        }

        public int value_unit_int
        {
            get { return ParseTag(TAG_UNIT, 0); }
        }

        public float rms_total
        {
            // The total RMS comes from the tag named value.
            get { return ParseTag(TAG_VALUE, 0f); }
        }
        
        public float value_avg
        {
            get { return ParseTag(TAG_VALUE_AVG, 0f); }
        }

        public float rms_x
        {
            get{ return ParseTag(TAG_VALUE_X, 0f); }
        }

        public float rms_y
        {
            get { return ParseTag(TAG_VALUE_Y, 0f); }
        }

        public float rms_z
        {
            get { return ParseTag(TAG_VALUE_Z, 0f); }
        }

        public float peak_total
        {
            get { return ParseTag(TAG_VALUE_PEAK, 0f); }
        }

        public float peak_x
        {
            get { return ParseTag(TAG_VALUE_PEAK_X, 0f); }
        }

        public float peak_y
        {
            get { return ParseTag(TAG_VALUE_PEAK_Y, 0f); }
        }

        public float peak_z
        {
            get { return ParseTag(TAG_VALUE_PEAK_Z, 0f); }
        }

        public bool has_fft
        {
            // Requires parsed points and a recognised axis, so an fft element whose points all
            // fail to parse still leaves has_fft false.
            get { return _fft != null && _fft.Count > 0 && _fft_axis != Geometry.Axis.NONE; }
        }

        public Spectrum spectrum
        {
            get
            {
                Spectrum rc = null;
                EmData.Field field;

                // Returns null when the unit has no matching field; has_fft is not consulted, so
                // _fft is null here if the reply had no fft element.
                if (FieldUnits.GetFieldByUnit(unit, out field))
                {
                    rc = new Spectrum(field, unit, _fft_start_hz, _fft_end_hz, _fft, _fft_axis);
                }
                
                return rc;
            }
        }

        public GeoLoc.GpsData gps_data
        {
            get
            {
                // Missing or unparseable GPS tags become 0, so has_gps_info is what tells a real
                // fix at 0,0 apart from no fix.
                return new GeoLoc.GpsData(ParseTag(TAG_GPS_LAT, 0f),
                                          ParseTag(TAG_GPS_LON, 0f),
                                          ParseTag(TAG_GPS_HEIGHT, 0f),
                                          GeoLoc.Coordinate.InputFormat.DD,
                                          ParseTag(TAG_GPS_PDOP, 0f));
            }
        }

        public float f_cursor_hz
        {
            // -1 signals that no cursor frequency was sent.
            get { return ParseTag(TAG_F_CURSOR, -1f); }
        }

        public bool has_gps_info
        {
            get
            {
                // value only receives each parse result; the property answers whether all four GPS
                // tags exist and parse as numbers under the invariant culture.
                float value = 0;

                return  my_tagged_data.ContainsKey(TAG_GPS_LAT) && float.TryParse(my_tagged_data[TAG_GPS_LAT], NumberStyles.Any, CultureInfo.InvariantCulture, out value) &&
                        my_tagged_data.ContainsKey(TAG_GPS_LON) && float.TryParse(my_tagged_data[TAG_GPS_LON], NumberStyles.Any, CultureInfo.InvariantCulture, out value) &&
                        my_tagged_data.ContainsKey(TAG_GPS_PDOP) && float.TryParse(my_tagged_data[TAG_GPS_PDOP], NumberStyles.Any, CultureInfo.InvariantCulture, out value) &&
                        my_tagged_data.ContainsKey(TAG_GPS_HEIGHT) && float.TryParse(my_tagged_data[TAG_GPS_HEIGHT], NumberStyles.Any, CultureInfo.InvariantCulture, out value);
            }
        }

        public long sys_tick
        {
            get { return ParseTag(TAG_SYS_TICK, 0L); }
        }

        public String msg
        {
            get { return ParseTag(TAG_MSG, ""); }
        }

        internal ReplyProbeSampleGet(XmlReply xml_reply): base(xml_reply)
        {
            if (is_result_reply && XmlMatchesReplyType(my_xml_doc, GetType()))
            {
                // Every data node is stored by name, including the fft element itself, and its
                // presence is what selects FFT parsing.
                AddXmlNodesToDictionary(my_xml_data_nodes);
                if (my_tagged_data.ContainsKey(TAG_FFT))
                {
                    // we have fft data
                    XmlNodeList axis_nodes = my_xml_doc.SelectNodes("/reply/result/fft/axis");
                    // Zero axis elements mean the total field; a single one is matched
                    // case-insensitively against x, y, z and t; several leave the axis NONE.
                    if (axis_nodes.Count == 0)
                    {
                        _fft_axis = Geometry.Axis.TOTAL;              // no axis means it's total field
                    }
                    else if (axis_nodes.Count == 1)
                    {
                        XmlNode axis_node = axis_nodes[0];
                        if (string.Compare(axis_node.InnerText, "x", true) == 0)
                        {
                            _fft_axis = Geometry.Axis.X;
                        }
                        else if (string.Compare(axis_node.InnerText, "y", true) == 0)
                        {
                            _fft_axis = Geometry.Axis.Y;
                        }
                        else if (string.Compare(axis_node.InnerText, "z", true) == 0)
                        {
                            _fft_axis = Geometry.Axis.Z;
                        }
                        else if (string.Compare(axis_node.InnerText, "t", true) == 0)
                        {
                            _fft_axis = Geometry.Axis.TOTAL;
                        }
                    }

                    _fft = new List<double>();
                    // The data-node field is reused here to hold the p elements of the spectrum.
                    my_xml_data_nodes = my_xml_doc.SelectNodes("/reply/result/fft/p");
                    
                    foreach (XmlNode fft_point in my_xml_data_nodes)
                    {
                        double freq, val;
                        // The call fills freq and val, and it records the point through the FFT
                        // fields.
                        ParseFFTPoint(fft_point, out freq, out val);
                    }
                }
            }

        }

        /// <summary>
        /// Parses one p element, taking the frequency from its first child and the value from its
        /// last. Both must parse (invariant culture, any number style) or the point is skipped. For
        /// points (10, 0.5), (20, 0.7) and (30, 0.2) the result is a start of 10 Hz, an end of 30
        /// Hz and the values 0.5, 0.7 and 0.2.
        /// </summary>
        private void ParseFFTPoint(XmlNode xml_node, out double freq, out double value)
        {
            freq = 0;
            value = 0;
            if (double.TryParse(xml_node.FirstChild.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out freq) &&
                double.TryParse(xml_node.LastChild.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                // Only the first parsed point sets the start, and every later one moves the end.
                if (_fft_start_hz < 0.0)
                {
                    _fft_start_hz = freq;
                }
                _fft_end_hz = freq;
                _fft.Add(value);
            }
        }


    }
}
