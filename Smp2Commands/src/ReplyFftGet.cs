using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using GeoLoc;
using Physics;
using static Physics.Geometry;

namespace Smp2Commands
{
    /// <summary>
    /// Packages the results of a fft_get command from the probe.
    /// </summary>
    public class ReplyFftGet : ReplyResult, IReplySampleData
    {
        // xml schema tags
        private const string TAG_SYS_TICK = "sys_tick";

        /// <summary>
        /// Stays -1 when the reply carries no fft data, since ParseFFT only writes the span when an
        /// fft entry exists.
        /// </summary>
        private float _f_start_hz = -1;
        private float _f_end_hz = -1;
        /// <summary>
        /// ALL is kept when there is no fft data. An fft block with no axis node gives T instead.
        /// </summary>
        private Axis _fft_axis = Axis.ALL;
        private GpsData _gps_data;
        private List<double> _fft_bins;

        /// <summary>
        /// Construct a new ReplyResult object from an XmlReply.
        /// Stores status and any result data details.
        /// </summary>
        /// <param name="xml_reply">An XmlReply object.  This is typically constructed immediately
        /// before constructing this ReplyResult object.</param>
        public ReplyFftGet(XmlReply xml_reply)
            : base(xml_reply)
        {
            // Must exist before ParseFFT, which appends to it. It stays empty for non-result
            // replies and whenever the bins cannot be fully parsed.
            _fft_bins = new List<double>();
            // unpack the result data, if there is any
            if (is_result_reply && Reply.XmlMatchesReplyType(my_xml_doc, this.GetType()))
            {
                // Runs before ParseFFT, which looks up the fft entry in my_tagged_data.
                AddXmlNodesToDictionary(my_xml_data_nodes);
                ParseFFT();
                // Independent of the FFT parse. _gps_data stays null unless all four GPS values
                // parse.
                ParseGps();
            }
        }

        //
        // Publicly exposed properties
        // Not all nodes are guaranteed to exist.
        //

        /// <summary>
        /// Returns the EM field type sampled for this data set: E, H or B
        /// </summary>
        public EmData.Field field_type
        {
            get
            {
                // Read from the XML on every access, not cached.
                int iret = 0;
                ParsePath("/reply/result/field_type", out iret);
                // Plain cast with no range check, so an integer outside the enum passes through
                // unchanged.
                return (EmData.Field) iret;
            }
        }

        // Current resulting units (V/m, A/m, T)
        public FieldUnits.Units unit
        {
            get
            {
                int iret = 0;
                ParsePath("/reply/result/unit", out iret);
                return (FieldUnits.Units) iret;
            }
        }

        // Average data RMS.  If the measured axis is 'ALL', then this is the average
        //  of the other three.
        public float rms_avg
        {
            get
            {
                float fret = 0;
                ParsePath("/reply/result/rms/avg", out fret);
                return fret;
            }
        }

        // This value is -1 if the probe is set to measure a single axis
        //   Total average RMS data value
        public float rms_total
        {
            get
            {
                float fret = 0;
                ParsePath("/reply/result/rms/t", out fret);
                return fret;
            }
        }

        // Average X data RMS
        public float rms_x
        {
            get
            {
                float fret = 0;
                ParsePath("/reply/result/rms/x", out fret);
                return fret;
            }
        }

        // Average Y data RMS
        public float rms_y
        {
            get
            {
                float fret = 0;
                ParsePath("/reply/result/rms/y", out fret);
                return fret;
            }
        }

        // Average Z data RMS
        public float rms_z
        {
            get
            {
                float fret = 0;
                ParsePath("/reply/result/rms/z", out fret);
                return fret;
            }
        }

        // This value is -1 if the probe is set to measure a single axis
        //   Total instantaneous data peak value
        public float peak_total
        {
            get
            {
                float fret = 0;
                ParsePath("/reply/result/peak/t", out fret);
                return fret;
            }
        }

        // Instantaneous X data peak value
        public float peak_x
        {
            get
            {
                float fret = 0;
                ParsePath("/reply/result/peak/x", out fret);
                return fret;
            }
        }

        // Instantaneous Y data peak value
        public float peak_y
        {
            get
            {
                float fret = 0;
                ParsePath("/reply/result/peak/y", out fret);
                return fret;
            }
        }

        // Instantaneous Z data peak value
        public float peak_z
        {
            get
            {
                float fret = 0;
                ParsePath("/reply/result/peak/z", out fret);
                return fret;
            }
        }

        // Frequency in Hz of the fft data cursor (max amplitude in the FFT)
        public float f_cursor_hz
        {
            get
            {
                float fret = 0;
                ParsePath("/reply/result/cursor_hz", out fret);
                return fret;
            }
        }

        // This indicates presence of GPS results in this reply
        public bool has_gps_info
        {
            get { return _gps_data != null; }
        }

        // GPS position.  May need to check that probe/server supports this
        public GpsData gps_data
        {
            get { return _gps_data; }
        }

        // Returns true if the sample is over the set range of the probe
        public bool probe_overrange
        {
            get
            {
                bool bret = false;
                ParsePath("/reply/result/probe/overrange", out bret);
                return bret;
            }
        }

        // Returns true if the sample causes a gain change in the probe
        public bool probe_gain_changed
        {
            get
            {
                bool bret = false;
                ParsePath("/reply/result/probe/gain_changed", out bret);
                return bret;
            }
        }

        // Returns a Spectrum object containing sampled FFT data
        public Spectrum spectrum
        {
            get
            {
                Spectrum spectrumRet = null;
                EmData.Field ft = EmData.Field.E;   // default, but it will be set properly below
                // The field comes from the unit, not from the field_type node. An unmapped unit
                // makes spectrum null.
                bool bret = FieldUnits.GetFieldByUnit(unit, out ft);
                if (bret)
                {
                    // A new Spectrum is built on every access. With no fft data it still gets the
                    // -1 span, the ALL axis and an empty bin list.
                    spectrumRet = new Spectrum(ft, unit, _f_start_hz, _f_end_hz, _fft_bins, _fft_axis);
                }
                return spectrumRet;
            }
        }

        /// <summary>
        /// The value of the probe's tick counter, a 32-bit integer counting
        /// microseconds.  This is to be treated as a signed integer, though it will
        /// always be positive unless there is an error.
        /// </summary>
        public long sys_tick
        {
            get
            {
                // Parsed through the tag dictionary with 0 as the default value, and widened to
                // long.
                return ParseTag(TAG_SYS_TICK, 0L);
            }
        }

        //
        // Positional testing
        //

        /// <summary>
        /// Override operator '==' for non-reference equality testing.
        /// </summary>
        /// <param name="v1">Value to test</param>
        /// <param name="v2">Value to test</param>
        /// <returns>true if objects are value-equal</returns>
        public static bool operator ==(ReplyFftGet v1, ReplyFftGet v2)
        {
            // Two nulls are equal. One null against a non-null is not.
            bool bret = false;
            // If v1 is null and v2 is null, return true.
            if (ReferenceEquals(v1, null) && ReferenceEquals(v2, null))
            {
                bret = true;
            }
            else if (ReferenceEquals(v1, null) || ReferenceEquals(v2, null))
            {
                bret = false;
            }
            else
            {
                // Every property is re-parsed on both sides, and all of them must match. Spectrum
                // and GpsData use whatever == their own types define.
                Boolean b_all = new bool[]
                {
                    v1.field_type == v2.field_type,
                    v1.unit == v2.unit,
                    v1.rms_avg == v2.rms_avg,
                    v1.rms_total == v2.rms_total,
                    v1.rms_x == v2.rms_x,
                    v1.rms_y == v2.rms_y,
                    v1.rms_z == v2.rms_z,
                    v1.peak_total == v2.peak_total,
                    v1.peak_x == v2.peak_x,
                    v1.peak_y == v2.peak_y,
                    v1.peak_z == v2.peak_z,
                    v1.f_cursor_hz == v2.f_cursor_hz,
                    v1.has_gps_info == v2.has_gps_info,
                    v1.gps_data == v2.gps_data,
                    v1.probe_overrange == v2.probe_overrange,
                    v1.probe_gain_changed == v2.probe_gain_changed,
                    v1.spectrum == v2.spectrum,
                    v1.probe_gain_changed == v2.probe_gain_changed,
                    v1.sys_tick == v2.sys_tick
                }.All((b) => b == true);
                bret = b_all;
            }
            return bret;
        }

        /// <summary>
        /// Override operator '!='.
        /// Always implement matching !=
        /// </summary>
        /// <param name="v1">Value to test</param>
        /// <param name="v2">Value to test</param>
        /// <returns>true if objects are NOT value-equal</returns>
        public static bool operator !=(ReplyFftGet v1, ReplyFftGet v2)
        {
            // Kept as the exact negation of == so the two operators never disagree.
            return !(v1 == v2);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">Object to compare</param>
        /// <returns>true if this object is positionally equal to obj</returns>
        public override bool Equals(object obj)
        {
            bool bret = false;
            ReplyFftGet tempObj = obj as ReplyFftGet;
            // This goes through the overloaded !=, whose null branches make it a plain null test.
            if (tempObj != null)
            {
                // Delegates to operator ==, so Equals and == give the same answer.
                bret = (tempObj == this);
            }
            return bret;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // Sums the same properties that == compares, so value-equal replies produce equal
            // hashes. A null GPS fix or spectrum adds 0.
            object gps = gps_data;
            object spec = spectrum;
            return field_type.GetHashCode() +
                    unit.GetHashCode() +
                    rms_avg.GetHashCode() +
                    rms_total.GetHashCode() +
                    rms_x.GetHashCode() +
                    rms_y.GetHashCode() +
                    rms_z.GetHashCode() +
                    peak_total.GetHashCode() +
                    peak_x.GetHashCode() +
                    peak_y.GetHashCode() +
                    peak_z.GetHashCode() +
                    f_cursor_hz.GetHashCode() +
                    has_gps_info.GetHashCode() +
                    (gps == null ? 0 : gps.GetHashCode()) +
                    probe_overrange.GetHashCode() +
                    probe_gain_changed.GetHashCode() +
                    (spec == null ? 0 : spec.GetHashCode()) +
                    probe_gain_changed.GetHashCode() +
                    sys_tick.GetHashCode();
        }

        /// <summary>
        /// Attempt to parse GPS data out of this reply
        /// </summary>
        private void ParseGps()
        {
            float lat, llong, pdop, height;
            // Short-circuits at the first missing value. A partial fix, for example lat and long
            // without pdop, leaves has_gps_info false.
            if (ParsePath("/reply/result/gps/lat", out lat)
                && ParsePath("/reply/result/gps/long", out llong)
                && ParsePath("/reply/result/gps/pdop", out pdop)
                && ParsePath("/reply/result/gps/height", out height))
            {
                // Height is passed before pdop here, which differs from the order in which they
                // are read.
                _gps_data = new GpsData(lat, llong, height, Coordinate.InputFormat.DecDouble, pdop);
            }
        }

        /// <summary>
        /// Attempt to parse FFT data out of this reply
        /// </summary>
        private void ParseFFT()
        {
            // Without an fft entry, the axis, span and bins keep their field defaults.
            if (my_tagged_data.ContainsKey("fft"))
            {
                XmlNode nd;
                XmlNodeList list = my_xml_doc.SelectNodes("/reply/result/fft/axis");
                // More than one axis node leaves the axis as ALL.
                if (list.Count == 0)
                {
                    // 'axis' not found, assume T axis
                    _fft_axis = Axis.T;
                }
                else if (list.Count == 1)
                {
                    // axis is found
                    nd = list[0];
                    // Case-insensitive, so "X" matches too. Text that is not x, y, z or t leaves
                    // ALL.
                    if (string.Compare(nd.InnerText, "x", true) == 0)
                    {
                        _fft_axis = Axis.X;
                    }
                    else if (string.Compare(nd.InnerText, "y", true) == 0)
                    {
                        _fft_axis = Axis.Y;
                    }
                    else if (string.Compare(nd.InnerText, "z", true) == 0)
                    {
                        _fft_axis = Axis.Z;
                    }
                    else if (string.Compare(nd.InnerText, "t", true) == 0)
                    {
                        _fft_axis = Axis.T;
                    }
                }

                // At this point, everything else should be valid if the
                //   the start/end are present and valid.  If they aren't, leave everything
                //   alone and let the user check for a null spectrum.
                if (ParsePath("/reply/result/fft/span_hz/start", out _f_start_hz)
                    && ParsePath("/reply/result/fft/span_hz/end", out _f_end_hz)
                    && _f_start_hz >= 0 && _f_end_hz > _f_start_hz)
                {
                    // Only reached when start >= 0 and end > start. For example, 0..1000 passes,
                    // while 500..500 or a -1 start fails and leaves the bins empty.
                    list = my_xml_doc.SelectNodes("/reply/result/fft/bins");
                    if (list.Count == 1)
                    {
                        // Empty entries are dropped, so "1.5;;2;" yields two parts.
                        string[] parts = list[0].InnerText.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                        // A single value is rejected, and the bins stay empty.
                        if (parts.Length > 1)
                        {
                            // got at least two elements
                            double d = 0;
                            bool b = false;
                            // Stops at the first value that fails to parse.
                            for (int i = 0; i < parts.Length && !b; i++)
                            {
                                // Invariant culture means "." is always the decimal point. With
                                // NumberStyles.Any, a comma is read as a group separator, so
                                // "1,234" gives 1234.
                                if (double.TryParse(parts[i], NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                                {
                                    _fft_bins.Add(d);
                                }
                                else
                                {
                                    // just in case the parsing failed, don't go any further
                                    b = true;
                                }
                            }
                            // Bins are all or nothing. For example, "1;2;x" leaves an empty list,
                            // not [1, 2].
                            if (b)
                            {
                                // track any parsing errors through here
                                _fft_bins = new List<double>();
                            }
                        }
                    }
                }
            }
        }

    }
}
