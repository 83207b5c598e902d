/*
 * Reply classes for correction-factor, FFT averaging, deletion, GPS and measurement-configuration
 * commands, each turning a result XML reply into typed values. Most derive from
 * ReplyResultDefaultConstructor and read single tags on demand through ParseTag or my_tagged_data,
 * returning a fallback when a tag is missing. The two correction-factor replies derive from
 * ReplyResult instead. Their constructors walk the data nodes themselves, collecting the frequency
 * limits and one factor per nested point element. ReplyGetGpsData adds GetPosition, which combines
 * licence, power and coordinate tags into a GpsData only when all of them are usable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using ProbeSpecs;
using GeoLoc;

namespace Smp2Commands
{
	#pragma warning disable 1591

	public class ReplyProbeDeleteCorrection : ReplyResultDefaultConstructor<ReplyProbeDeleteCorrection>
	{
		#region CONSTANTS
		const string TAG_TIME = "delete_time";
		#endregion

		#region PROPERTIES
        /// <summary>
        /// Local time when correction factors were deleted.
        /// </summary>
		public string local_time
		{
			get
			{
				// Reads the dictionary directly and returns the text unchanged, or an empty string
				// when delete_time is absent.
				string val = string.Empty;
				if (my_tagged_data.ContainsKey(TAG_TIME))
				{
					val = my_tagged_data[TAG_TIME];
				}
				return val;
			}
		}
		#endregion

		#region CONSTRUCTORS
		internal ReplyProbeDeleteCorrection(XmlReply xml_reply)
			: base(xml_reply)
		{

		}
		#endregion

		#region OVERRIDES: object
        /// <summary>
        /// Returns device time when correction factors were deleted.
        /// </summary>
		public override string ToString()
		{
			return "Device time: " + local_time;
		}
		#endregion
	}

	/// <summary>
	/// Parses the nested point elements in its constructor. factors stays null when the reply is
	/// not a matching result reply, while f_max and f_min stay 0.
	/// </summary>
	public class ReplyProbeSetCorrection : ReplyResult
	{
		#region CONSTANTS
		const string TAG_FMAX = "f_max";
		const string TAG_FMIN = "f_min";
		const string TAG_POINT = "point";
		const string TAG_F = "f";
		const string TAG_X = "x";
		const string TAG_Y = "y";
		const string TAG_Z = "z";
		const string TAG_GREATER_F_VALID = "greater_f_valid";
		#endregion

		#region PROPERTIES
		List<ProbeCorrectionFactorAtFrequency> _factors;
		public List<ProbeCorrectionFactorAtFrequency> factors { get { return _factors; } }

		long _f_max;
		public long f_max { get { return _f_max; } }

		long _f_min;
		public long f_min { get { return _f_min; } }
		#endregion

		#region CONSTRUCTORS
		internal ReplyProbeSetCorrection(XmlReply xml_reply)
			: base(xml_reply)
		{
			if (is_result_reply && Reply.XmlMatchesReplyType(my_xml_doc, this.GetType()))
			{
				_factors = new List<ProbeCorrectionFactorAtFrequency>();
				// A repeated f_max or f_min element overwrites the earlier value; points are
				// appended in document order.
				foreach (XmlNode xml_factors in my_xml_data_nodes)
				{
					if (String.Compare(xml_factors.Name, TAG_FMAX) == 0)
					{
						// Parsed with the invariant culture; a missing element leaves the field at
						// its default of 0.
						long.TryParse(
							xml_factors.InnerXml,
							NumberStyles.Number,
							CultureInfo.InvariantCulture,
							out _f_max);
					}
					else if (String.Compare(xml_factors.Name, TAG_FMIN) == 0)
					{
						long.TryParse(
							xml_factors.InnerXml,
							NumberStyles.Number,
							CultureInfo.InvariantCulture,
							out _f_min);
					}
					else if (String.Compare(xml_factors.Name, TAG_POINT) == 0)
					{
						long f;
						float x;
						float y;
						float z;
						bool greater_f_valid;
						// -1 marks values not yet seen. greater_f_valid defaults to true when its
						// child is absent or not an integer.
						f = -1;
						x = -1;
						y = -1;
						z = -1;
						greater_f_valid = true;
						foreach (XmlNode xml_factor in xml_factors.ChildNodes)
						{
							if (String.Compare(xml_factor.Name, TAG_F) == 0)
							{
								long.TryParse(
									xml_factor.InnerXml,
									NumberStyles.Number,
									CultureInfo.InvariantCulture,
									out f);
							}
							else if (String.Compare(xml_factor.Name, TAG_X) == 0)
							{
								float.TryParse(
									xml_factor.InnerXml,
									NumberStyles.Number,
									CultureInfo.InvariantCulture,
									out x);
							}
							else if (String.Compare(xml_factor.Name, TAG_Y) == 0)
							{
								float.TryParse(
									xml_factor.InnerXml,
									NumberStyles.Number,
									CultureInfo.InvariantCulture,
									out y);
							}
							else if (String.Compare(xml_factor.Name, TAG_Z) == 0)
							{
								float.TryParse(
									xml_factor.InnerXml,
									NumberStyles.Number,
									CultureInfo.InvariantCulture,
									out z);
							}
							else if ((String.Compare(xml_factor.Name, TAG_GREATER_F_VALID) == 0)
								&& (int.TryParse(xml_factor.InnerXml, out int i)))
							{
                                // Any nonzero integer counts as true.
                                greater_f_valid = (i != 0);
                            }
						}

						// A point is kept only when f, x, y and z are all non-negative, so a point
						// missing any of those children still holds -1 and is dropped. Example:
						// f=1000, x=1.1, y=1.0 and z=0.9 with no greater_f_valid yields a factor
						// (1000, 1.1, 1.0, 0.9, true).
						if ((f >= 0)
								&& (x >= 0)
								&& (y >= 0)
								&& (z >= 0))
						{
							_factors.Add(new ProbeCorrectionFactorAtFrequency(
									f,
									x,
									y,
									z,
									greater_f_valid));
						}
					}
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Parses exactly like ReplyProbeSetCorrection, for the read command.
	/// </summary>
	public class ReplyProbeGetCorrection : ReplyResult
	{
		#region CONSTANTS
		const string TAG_FMAX = "f_max";
		const string TAG_FMIN = "f_min";
		const string TAG_POINT = "point";
		const string TAG_F = "f";
		const string TAG_X = "x";
		const string TAG_Y = "y";
		const string TAG_Z = "z";
		const string TAG_GREATER_F_VALID = "greater_f_valid";
		#endregion

		#region PROPERTIES
		List<ProbeCorrectionFactorAtFrequency> _factors;
		public List<ProbeCorrectionFactorAtFrequency> factors { get { return _factors; } }

		long _f_max;
		public long f_max { get { return _f_max; } }

		long _f_min;
		public long f_min { get { return _f_min; } }
		#endregion

		#region CONSTRUCTORS
		internal ReplyProbeGetCorrection(XmlReply xml_reply)
			: base(xml_reply)
		{
			if (is_result_reply && Reply.XmlMatchesReplyType(my_xml_doc, this.GetType()))
			{
				_factors = new List<ProbeCorrectionFactorAtFrequency>();
				foreach (XmlNode xml_factors in my_xml_data_nodes)
				{
					if (String.Compare(xml_factors.Name, TAG_FMAX) == 0)
					{
						long.TryParse(
							xml_factors.InnerXml,
							NumberStyles.Number,
							CultureInfo.InvariantCulture,
							out _f_max);
					}
					else if (String.Compare(xml_factors.Name, TAG_FMIN) == 0)
					{
						long.TryParse(
							xml_factors.InnerXml,
							NumberStyles.Number,
							CultureInfo.InvariantCulture,
							out _f_min);
					}
					else if (String.Compare(xml_factors.Name, TAG_POINT) == 0)
					{
						long f;
						float x;
						float y;
						float z;
						bool greater_f_valid;
						f = -1;
						x = -1;
						y = -1;
						z = -1;
						greater_f_valid = true;
						foreach (XmlNode xml_factor in xml_factors.ChildNodes)
						{
							if (String.Compare(xml_factor.Name, TAG_F) == 0)
							{
								long.TryParse(
									xml_factor.InnerXml,
									NumberStyles.Number,
									CultureInfo.InvariantCulture,
									out f);
							}
							else if (String.Compare(xml_factor.Name, TAG_X) == 0)
							{
								float.TryParse(
									xml_factor.InnerXml,
									NumberStyles.Number,
									CultureInfo.InvariantCulture,
									out x);
							}
							else if (String.Compare(xml_factor.Name, TAG_Y) == 0)
							{
								float.TryParse(
									xml_factor.InnerXml,
									NumberStyles.Number,
									CultureInfo.InvariantCulture,
									out y);
							}
							else if (String.Compare(xml_factor.Name, TAG_Z) == 0)
							{
								float.TryParse(
									xml_factor.InnerXml,
									NumberStyles.Number,
									CultureInfo.InvariantCulture,
									out z);
							}
							else if ((String.Compare(xml_factor.Name, TAG_GREATER_F_VALID) == 0)
								&& (int.TryParse(xml_factor.InnerXml, out int i)))
							{
                                greater_f_valid = (i != 0);
							}
						}

						if ((f >= 0)
							&& (x >= 0)
							&& (y >= 0)
							&& (z >= 0))
						{
							_factors.Add(new ProbeCorrectionFactorAtFrequency(
								f,
								x,
								y,
								z,
								greater_f_valid));
						}
					}
				}
			}
		}
		#endregion
	}

	public class ReplyExp400kSetFFTAvg : ReplyResultDefaultConstructor<ReplyExp400kSetFFTAvg>
	{
		const string TAG_AVG = "avg";

        public ProbeSpecs.WP10_common.FFTAvg avg
		{
			get
			{
				ProbeSpecs.WP10_common.FFTAvg ava;
				// Codes 0, 1 and 2 map to _1, _2 and _4. Every other value, including the -1
				// passed when avg is missing, maps to _8.
				switch (ParseTag(TAG_AVG, -1))
                {
                    case 0: ava = ProbeSpecs.WP10_common.FFTAvg._1; break;
                    case 1: ava = ProbeSpecs.WP10_common.FFTAvg._2; break;
                    case 2: ava = ProbeSpecs.WP10_common.FFTAvg._4; break;
                    default: ava = ProbeSpecs.WP10_common.FFTAvg._8; break;
                }

				return ava;
			}
		}

		internal ReplyExp400kSetFFTAvg(XmlReply xml_reply)
			: base(xml_reply)
		{ }
	}


	public class ReplyDeleteAllData : ReplyResultDefaultConstructor<ReplyDeleteAllData>
	{
		const string TAG_TIME = "elapsed_secs";

		/// <summary>
		/// Elapsed seconds as a long, with 0 passed as the fallback.
		/// </summary>
		public long elapsed_s
		{
			get
			{
				return ParseTag(TAG_TIME, 0L);
			}
		}

		internal ReplyDeleteAllData(XmlReply xml_reply)
			: base(xml_reply)
		{ }
	}

	public class ReplyDeleteAllMeasurements
		: ReplyResultDefaultConstructor<ReplyDeleteAllMeasurements>
	{
		const string TAG_TIME = "elapsed_secs";

		public long elapsed_s
		{
			get
			{
				return ParseTag(TAG_TIME, 0L);
			}
		}

		internal ReplyDeleteAllMeasurements(XmlReply xml_reply)
			: base(xml_reply)
		{ }
	}

	public class ReplyGetGpsData : ReplyResultDefaultConstructor<ReplyGetGpsData>
	{
		const string TAG_BUFFER = "gps_buff";
		const string TAG_IS_ON = "gps_is_on";
		const string TAG_GPS_HEIGHT = "gps_height";
		const string TAG_GPS_LATITUDE = "gps_latitude";
		const string TAG_GPS_LONGITUDE = "gps_longitude";
		const string TAG_LICENSED = "gps_is_licensed";

		/// <summary>
		/// The fallback is true, so a reply without gps_is_licensed is treated as licensed, while
		/// gps_is_on falls back to false.
		/// </summary>
		public bool is_licensed
		{ get { return ParseTag(TAG_LICENSED, true); } }

		public bool is_on
		{ get { return ParseTag(TAG_IS_ON, false); } }

		public float height
		{ get { return ParseTag(TAG_GPS_HEIGHT, 0f); } }

		public string buffer
		{ get { return ParseTag(TAG_BUFFER, string.Empty); } }

		/// <summary>
		/// Builds a new reply by running the given one through the XmlReply constructor path, so
		/// the base checks and data loading run again.
		/// </summary>
		public ReplyGetGpsData(ReplyGetGpsData gps_data)
			: this((XmlReply)gps_data)
		{ }

		internal ReplyGetGpsData(XmlReply xml_reply)
			: base(xml_reply)
		{ }

        /// <summary>
        /// Returns true and sets data only when the reply is licensed, the GPS is on, and latitude
        /// and longitude both parse to nonzero values. A coordinate that is missing or exactly 0 on
        /// either axis is treated as no position and leaves data null. Example: lat 45.5 and lon
        /// 9.2 give a GpsData built with the default input format.
        /// </summary>
        public bool GetPosition(out GpsData data)
		{
			data = null;
			if (is_licensed && is_on)
			{
				float lat = ParseTag(TAG_GPS_LATITUDE, 0f);
				float lon = ParseTag(TAG_GPS_LONGITUDE, 0f);
				if (lat != 0f && lon != 0f)
				{
                    data = new GpsData(lat, lon, default(Coordinate.InputFormat), float.MaxValue);
				}
			}
			return data != null;
		}
	}

	public class ReplyExp400kRecalculateGain : ReplyResultDefaultConstructor<ReplyExp400kRecalculateGain>
	{
		const string TAG_TIME = "recalc_time";

		/// <summary>
		/// Raw text, or an empty string when recalc_time is absent.
		/// </summary>
		public string recalc_time
		{ get { return ParseTag(TAG_TIME, string.Empty); } }

		internal ReplyExp400kRecalculateGain(XmlReply xml_reply)
			: base(xml_reply)
		{ }
	}

	public class ReplyReportMeasureConfChanged
		: ReplyResultDefaultConstructor<ReplyReportMeasureConfChanged>
	{
		const string TAG_TIME = "local_time";

		/// <summary>
		/// Raw text, or an empty string when local_time is absent.
		/// </summary>
		public string local_time
		{ get { return ParseTag(TAG_TIME, string.Empty); } }

		internal ReplyReportMeasureConfChanged(XmlReply xml_reply)
			: base(xml_reply)
		{ }
	}

	#pragma warning restore 1591
}
