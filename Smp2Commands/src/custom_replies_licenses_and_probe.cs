/*
 * Reply classes that turn the result XML of lock, license, expansion-board and probe commands into
 * typed values. Most derive from ReplyResultDefaultConstructor, whose constructor loads the data
 * nodes only when the reply is a result and the XML matches the reply class. Their properties then
 * read single tags on every access through ParseTag or my_tagged_data, so nothing is cached and a
 * missing or unusable tag gives the property's fallback value. The license limit and language
 * replies derive from ReplyResult directly and instead walk the data nodes in their constructor,
 * because they collect every repeated element into lists.
 */
using System;
using System.Globalization;
using ProbeSpecs;

namespace Smp2Commands
{
	#pragma warning disable 1591
	/// <summary>
	/// Base for flat-tag replies: the generic argument is the reply class itself, and typeof(T),
	/// not the runtime type, is what the XML document is checked against.
	/// </summary>
	public class ReplyResultDefaultConstructor<T>
		: ReplyResult
	{
		internal ReplyResultDefaultConstructor(XmlReply xml_reply)
			: base(xml_reply)
		{
			// When either check fails, AddXmlNodesToDictionary is skipped, so no data nodes are
			// loaded for this reply.
			if (is_result_reply && Reply.XmlMatchesReplyType(my_xml_doc, typeof(T)))
			{
				AddXmlNodesToDictionary(my_xml_data_nodes);
			}
		}
	}

	#region Device Settings
	public class ReplyLockDevice : ReplyResultDefaultConstructor<ReplyLockDevice>
	{
		const string TAG_LOCK = "lock";

		/// <summary>
		/// Parsed again on each access; false is passed as the fallback when the lock tag is absent
		/// or unusable.
		/// </summary>
		public bool lock_enabled
		{ get { return ParseTag(TAG_LOCK, false); } }

		internal ReplyLockDevice(XmlReply xml_reply)
			: base(xml_reply)
		{ }
	}
	#endregion

	#region License
	public class ReplyExp400kRunFirmware
		: ReplyResultDefaultConstructor<ReplyExp400kRunFirmware>
	{
		const string TAG_PATH = "file_path";

		public string firmware_path
		{ get { return ParseTag(TAG_PATH, string.Empty); } }

		internal ReplyExp400kRunFirmware(XmlReply xml_reply)
			: base(xml_reply)
		{ }
	}

	/// <summary>
	/// Parses in the constructor so that every limit_available and limit_licensed element, each
	/// holding one limit id, ends up in its own list.
	/// </summary>
	public class ReplySetLicenseLimits : ReplyResult
	{
		const string TAG_AVAILABLE = "limit_available";
		const string TAG_LICENSED = "limit_licensed";

		/// <summary>
		/// Both lists stay null unless the reply is a matching result reply, so callers must check
		/// before iterating.
		/// </summary>
		System.Collections.Generic.List<Limit.Id> _limits_available;
		public System.Collections.Generic.List<Limit.Id> limits_available { get { return _limits_available; } }

		System.Collections.Generic.List<Limit.Id> _limits_licensed;
		public System.Collections.Generic.List<Limit.Id> limits_licensed { get { return _limits_licensed; } }

		internal ReplySetLicenseLimits(XmlReply xml_reply)
			: base(xml_reply)
		{
			if (is_result_reply && Reply.XmlMatchesReplyType(my_xml_doc, this.GetType()))
			{
				_limits_available = new System.Collections.Generic.List<Limit.Id>();
				_limits_licensed = new System.Collections.Generic.List<Limit.Id>();
				foreach (System.Xml.XmlNode xml_lim in my_xml_data_nodes)
				{
					// Elements with other names and values that are not integers are skipped
					// without error. Example:
					// <limit_available>3</limit_available><limit_licensed>x</limit_licensed> gives
					// available [(Limit.Id)3] and an empty licensed list. The integer is cast with
					// no check against the enum's defined values.
					if ((String.Compare(xml_lim.Name, TAG_AVAILABLE) == 0)
						&& int.TryParse(xml_lim.InnerXml, out int i))
						_limits_available.Add((Limit.Id)i);
					else if ((String.Compare(xml_lim.Name, TAG_LICENSED) == 0)
						&& int.TryParse(xml_lim.InnerXml, out i))
						_limits_licensed.Add((Limit.Id)i);
				}
			}
		}
	}

	/// <summary>
	/// Same element layout and same null-until-matched lists as ReplySetLicenseLimits.
	/// </summary>
	public class ReplyGetLicenseLimits : ReplyResult
	{
		const string TAG_AVAILABLE = "limit_available";
		const string TAG_LICENSED = "limit_licensed";

		System.Collections.Generic.List<Limit.Id> _limits_available;
		public System.Collections.Generic.List<Limit.Id> limits_available { get { return _limits_available; } }

		System.Collections.Generic.List<Limit.Id> _limits_licensed;
		public System.Collections.Generic.List<Limit.Id> limits_licensed { get { return _limits_licensed; } }

		internal ReplyGetLicenseLimits(XmlReply xml_reply)
			: base(xml_reply)
		{
			if (is_result_reply && Reply.XmlMatchesReplyType(my_xml_doc, this.GetType()))
			{
				_limits_available = new System.Collections.Generic.List<Limit.Id>();
				_limits_licensed = new System.Collections.Generic.List<Limit.Id>();
				foreach (System.Xml.XmlNode xml_lim in my_xml_data_nodes)
				{
					if ((String.Compare(xml_lim.Name, TAG_AVAILABLE) == 0)
						&& int.TryParse(xml_lim.InnerXml, out int i))
						_limits_available.Add((Limit.Id)i);
					else if ((String.Compare(xml_lim.Name, TAG_LICENSED) == 0)
						&& int.TryParse(xml_lim.InnerXml, out i))
						_limits_licensed.Add((Limit.Id)i);
				}
			}
		}
	}

	/// <summary>
	/// Collects installed and licensed entries as raw inner XML strings, then works out whether
	/// each installed entry also appears among the licensed ones.
	/// </summary>
	public class ReplySetLicenseLangs : ReplyResult
	{
		const string TAG_INSTALLED = "lang_installed";
		const string TAG_LICENSED = "lang_licensed";

		System.Collections.Generic.List<string> _langs_installed;
		public System.Collections.Generic.List<string> langs_installed { get { return _langs_installed; } }

		System.Collections.Generic.List<string> _langs_licensed;
		public System.Collections.Generic.List<string> langs_licensed { get { return _langs_licensed; } }

        /// <summary>
        /// Stays false when the reply does not match, because it is only assigned inside the match
        /// branch.
        /// </summary>
        bool _all_installed_are_licensed;
		public bool all_installed_are_licensed { get { return _all_installed_are_licensed; } }

		internal ReplySetLicenseLangs(XmlReply xml_reply)
			: base(xml_reply)
		{
			if (is_result_reply
				&& Reply.XmlMatchesReplyType(my_xml_doc, this.GetType()))
			{
				_langs_installed = new System.Collections.Generic.List<string>();
				_langs_licensed = new System.Collections.Generic.List<string>();
				foreach (System.Xml.XmlNode xml_lang in my_xml_data_nodes)
				{
					if (String.Compare(xml_lang.Name, TAG_INSTALLED) == 0)
						_langs_installed.Add(xml_lang.InnerXml);
					else if (String.Compare(xml_lang.Name, TAG_LICENSED) == 0)
						_langs_licensed.Add(xml_lang.InnerXml);
				}

				// Starts true, so an empty installed list counts as fully licensed; the loop stops
				// at the first installed entry missing from the licensed list. Example: installed
				// [en, fr], licensed [en]: i=0 keeps true, i=1 sets false and ends the loop.
				// Matching is exact, case-sensitive string equality.
				_all_installed_are_licensed = true;
				for (int i = 0; _all_installed_are_licensed && i < _langs_installed.Count; i++)
					_all_installed_are_licensed = _langs_licensed.Contains(_langs_installed[i]);
			}
		}
	}

	/// <summary>
	/// Same parsing and licensing check as ReplySetLicenseLangs.
	/// </summary>
	public class ReplyGetLicenseLanguages : ReplyResult
	{
		const string TAG_INSTALLED = "lang_installed";
		const string TAG_LICENSED = "lang_licensed";

		System.Collections.Generic.List<string> _langs_installed;
		public System.Collections.Generic.List<string> langs_installed { get { return _langs_installed; } }

		System.Collections.Generic.List<string> _langs_licensed;
		public System.Collections.Generic.List<string> langs_licensed { get { return _langs_licensed; } }

        bool _all_installed_are_licensed;
		public bool all_installed_are_licensed { get { return _all_installed_are_licensed; } }

		internal ReplyGetLicenseLanguages(XmlReply xml_reply)
			: base(xml_reply)
		{
			if (is_result_reply
				&& Reply.XmlMatchesReplyType(my_xml_doc, this.GetType()))
			{
				_langs_installed = new System.Collections.Generic.List<string>();
				_langs_licensed = new System.Collections.Generic.List<string>();
				foreach (System.Xml.XmlNode xml_lang in my_xml_data_nodes)
				{
					if (String.Compare(xml_lang.Name, TAG_INSTALLED) == 0)
						_langs_installed.Add(xml_lang.InnerXml);
					else if (String.Compare(xml_lang.Name, TAG_LICENSED) == 0)
						_langs_licensed.Add(xml_lang.InnerXml);
				}

				_all_installed_are_licensed = true;
				for (int i = 0; _all_installed_are_licensed && i < _langs_installed.Count; i++)
					_all_installed_are_licensed = _langs_licensed.Contains(_langs_installed[i]);
			}
		}
	}

	public class ReplySetLicenseProbes
		: ReplyResultDefaultConstructor<ReplySetLicenseProbes>
	{
		const string TAG_LICENSE = "probe_mode";

		public Probes.ProbeLicenseType license
		{
			get
			{
				Probes.ProbeLicenseType t = Probes.ProbeLicenseType.None;
				// Only 0, 1 and 2 are cast to ProbeLicenseType. A missing tag, non-integer text or
				// a value such as 3 or -1 yields None. This reply reads probe_mode, whereas
				// ReplyGetLicenseProbes reads license.
				if (my_tagged_data.ContainsKey(TAG_LICENSE)
					&& int.TryParse(my_tagged_data[TAG_LICENSE], out int x)
					&& x >= 0 && x < 3)
				{
					t = (Probes.ProbeLicenseType)x;
				}
				return t;
			}
		}

		internal ReplySetLicenseProbes(XmlReply xml_reply)
			: base(xml_reply)
		{ }
	}

	public class ReplyGetLicenseProbes
		: ReplyResultDefaultConstructor<ReplyGetLicenseProbes>
	{
		const string TAG_LICENSE = "license";

		public Probes.ProbeLicenseType license
		{
			get
			{
				Probes.ProbeLicenseType l = Probes.ProbeLicenseType.None;
				// Same 0 to 2 range rule as ReplySetLicenseProbes, read from the license tag.
				if (my_tagged_data.ContainsKey(TAG_LICENSE)
					&& int.TryParse(my_tagged_data[TAG_LICENSE], out int i)
					&& i >= 0 && i < 3)
				{
					l = (Probes.ProbeLicenseType)i;
				}
				return l;
			}
		}

		internal ReplyGetLicenseProbes(XmlReply xml_reply)
			: base(xml_reply)
		{ }
	}

	public class ReplyGetLicenseGps
		: ReplyResultDefaultConstructor<ReplyGetLicenseGps>
	{
		const string TAG_ENABLED = "enabled";

		public bool gps_licensed
		{
			get
			{
				return ParseTag(TAG_ENABLED, false);
			}
		}

		internal ReplyGetLicenseGps(XmlReply xml_reply)
			: base(xml_reply)
		{ }
	}

	public class ReplySetLicenseGps
		: ReplyResultDefaultConstructor<ReplySetLicenseGps>
	{
		const string TAG_ENABLED = "enabled";

		public bool gps_licensed
		{
			get
			{
				// Parses enabled directly instead of through ParseTag. Any nonzero integer is
				// true, so "2" gives true. A missing tag or non-integer text leaves enabled at 0
				// and gives false.
				int enabled = 0;
				if (my_tagged_data.ContainsKey(TAG_ENABLED)
					&& !int.TryParse(my_tagged_data[TAG_ENABLED], out enabled))
					enabled = 0;
				return enabled != 0;
			}
		}

		internal ReplySetLicenseGps(XmlReply xml_reply)
			: base(xml_reply)
		{ }
	}
	#endregion

	#region Expansion Board

	public class ReplySetExpboardCommBaudrate
		: ReplyResultDefaultConstructor<ReplySetExpboardCommBaudrate>
	{
		const string TAG_BAUDRATE = "baudrate";
		/// <summary>
		/// Expansion board baudrate received.
		/// </summary>
		public int baudrate
		{ get { return ParseTag(TAG_BAUDRATE, 0); } }

		internal ReplySetExpboardCommBaudrate(XmlReply xml_reply)
			: base(xml_reply)
		{ }

		/// <summary>
		/// Uses the baudrate property, so the text shows 0 when ParseTag falls back to its default.
		/// </summary>
		public override string ToString()
		{
			return "Expansion board comm baudrate: " + this.baudrate.ToString();
		}
	}

	#endregion

	#region Get Status

	/// <summary>
	/// Same tag, fallback and text as ReplySetExpboardCommBaudrate, for the read command.
	/// </summary>
	public class ReplyGetExpboardCommBaudrate
		: ReplyResultDefaultConstructor<ReplyGetExpboardCommBaudrate>
	{
		#region CONSTANTS
		const string TAG_BAUDRATE = "baudrate";
		#endregion

		#region PROPERTIES
		/// <summary>
		/// Expansion board baudrate received.
		/// </summary>
		public int baudrate
		{ get { return ParseTag(TAG_BAUDRATE, 0); } }
		#endregion

		#region CONSTRUCTORS
		internal ReplyGetExpboardCommBaudrate(XmlReply xml_reply)
			: base(xml_reply)
		{ }
		#endregion

		#region OVERRIDES: object
        /// <summary>
        /// Returns a string containing the expansion board baudrate.
        /// </summary>
		public override string ToString()
		{
			return "Expansion board comm baudrate: " + this.baudrate.ToString();
		}
		#endregion
	}

	public class ReplyProbeSetDate
		: ReplyResultDefaultConstructor<ReplyProbeSetDate>
	{
		#region CONSTANTS
		const string TAG_DATE = "date";
		#endregion

		#region PROPERTIES
		/// <summary>
		/// Probe date received.
		/// </summary>
		public DateTime probe_date
		{
			get
			{
				// DateTime.TryParse here uses the current culture, so the accepted date layout
				// depends on machine settings. A missing or unparsable date yields
				// DateTime.MinValue, which callers can test for.
				DateTime d = DateTime.MinValue;
				if (my_tagged_data.ContainsKey(TAG_DATE)
					&& !DateTime.TryParse(my_tagged_data[TAG_DATE], out d))
					d = DateTime.MinValue;
				return d;
			}
		}
		#endregion

		#region CONSTRUCTORS
		internal ReplyProbeSetDate(XmlReply xml_reply)
			: base(xml_reply)
		{ }
		#endregion
	}

	public class ReplyProbeSetSerial
		: ReplyResultDefaultConstructor<ReplyProbeSetSerial>
	{
		#region CONSTANTS
		const string TAG_SERIAL = "serial";
		#endregion

		#region PROPERTIES
		/// <summary>
		/// The probe's serial number.
		/// </summary>
		public string serial { get { return ParseTag(TAG_SERIAL, string.Empty); } }
		#endregion

		#region CONSTRUCTORS
		internal ReplyProbeSetSerial(XmlReply xml_reply)
			: base(xml_reply)
		{ }
		#endregion
	}

	public class ReplyProbeSetVersion
		: ReplyResultDefaultConstructor<ReplyProbeSetVersion>
	{
		#region CONSTANTS
		const string TAG_VERSION = "version";
		#endregion

		/// <summary>
		/// When the version tag is missing, ProbeVersion.ParseFromString receives an empty string,
		/// and the result is decided there.
		/// </summary>
		public ProbeVersion version
		{ get { return ProbeVersion.ParseFromString(ParseTag(TAG_VERSION, string.Empty)); } }

		#region CONSTRUCTORS
		internal ReplyProbeSetVersion(XmlReply xml_reply)
			: base(xml_reply)
		{ }
		#endregion
	}

	public class ReplyProbeSetClass
		: ReplyResultDefaultConstructor<ReplyProbeSetClass>
	{
		#region CONSTANTS
		const string TAG_CLASS = "class";
		#endregion

		/// <summary>
		/// Same pattern as the version reply: the raw class text, or an empty string, is handed to
		/// ProbeClass.ParseFromString.
		/// </summary>
		public ProbeClass probe_class
		{ get { return ProbeClass.ParseFromString(ParseTag(TAG_CLASS, string.Empty)); } }

		#region CONSTRUCTORS
		internal ReplyProbeSetClass(XmlReply xml_reply)
			: base(xml_reply)
		{ }
		#endregion
	}

	public class ReplyGetGain
		: ReplyResultDefaultConstructor<ReplyGetGain>
	{
		#region CONSTANTS
		/// <summary>
		/// -1 is the fallback for both gain and gain_mode, so a missing probe_gain reads as
		/// PROBE_GAIN_AUTO.
		/// </summary>
		public const int PROBE_GAIN_AUTO = -1;
		const string TAG_GAIN_MODE              = "gain_mode";
		const string TAG_GAIN_VALUE             = "probe_gain";
		const string TAG_GAIN_COUNT             = "num_gains";
		const string TAG_GAIN_ACCEPTED_MODES    = "accepted_gain_modes";
		const string TAG_SENSIBILITY_ACCEPTED_MODES = "sens_accepted_modes";	//text "0;1"
		const string TAG_SENSIBILITY_MODE           = "sens_mode";		//could be none (<sens_mode></sens_mode>) or 0 or 1
		const string TAG_SENSIBILITY_COUNT          = "sens_count";		//number of distinct sensitivity levels
		const string TAG_SENSIBILITY_VALUE          = "sens_value";		//value of the actual sensitivity measurements
		#endregion

		#region PROPERTIES
		public int gain { get { return ParseTag(TAG_GAIN_VALUE, PROBE_GAIN_AUTO); } }
		public int gain_count { get { return ParseTag(TAG_GAIN_COUNT, 0); } }

		public Probes.GainMode gain_mode
		{
			get
			{
				Probes.GainMode gm;
				// Maps protocol codes 0, 1 and 2 to Loco, Hico and Auto. Anything else, including
				// the -1 fallback when gain_mode is absent, becomes None.
				switch (ParseTag(TAG_GAIN_MODE, PROBE_GAIN_AUTO))
				{
					case 0: gm = Probes.GainMode.Loco;  break;
					case 1: gm = Probes.GainMode.Hico;  break;
					case 2: gm = Probes.GainMode.Auto;  break;
					default: gm = Probes.GainMode.None; break;
				}
				return gm;
			}
		}
		private static readonly char[] GAIN_SEPARATOR = new char[] { ';' };
		public System.Collections.Generic.List<Probes.GainMode> gain_accepted_modes
		{
			get
			{
				System.Collections.Generic.List<Probes.GainMode> l = new System.Collections.Generic.List<Probes.GainMode>();
				if (my_tagged_data.ContainsKey(TAG_GAIN_ACCEPTED_MODES))
				{
					// Each semicolon-separated piece is parsed on its own, and unknown codes or
					// non-numeric pieces are dropped. Example: "0;2;7;" gives [Loco, Auto]. A
					// missing tag gives an empty list, not null.
					foreach (string s in my_tagged_data[TAG_GAIN_ACCEPTED_MODES].Split(GAIN_SEPARATOR))
					{
						if (int.TryParse(s, out int i))
						{
							switch (i)
							{
								case 0: l.Add(Probes.GainMode.Loco); break;
								case 1: l.Add(Probes.GainMode.Hico); break;
								case 2: l.Add(Probes.GainMode.Auto); break;
							}
						}
					}
				}
				return l;
			}
		}

		public int sensitivity { get { return ParseTag(TAG_SENSIBILITY_VALUE, 0); } }
		public int sensitivity_count { get { return ParseTag(TAG_SENSIBILITY_COUNT, 1); } }

		public Probes.SensitivityMode sensitivity_mode
		{
			get
			{
				// Cast directly with no range check, unlike gain_mode; 0 is passed as the
				// fallback.
				return (Probes.SensitivityMode)ParseTag(TAG_SENSIBILITY_MODE, 0);
			}
		}

		private const char SENSITIVITY_SEPARATOR = ';';
		public System.Collections.Generic.List<Probes.SensitivityMode> sensitivity_accepted_modes
		{
			get
			{
				System.Collections.Generic.List<Probes.SensitivityMode> l = new System.Collections.Generic.List<Probes.SensitivityMode>();
				if (my_tagged_data.ContainsKey(TAG_SENSIBILITY_ACCEPTED_MODES))
				{
					// Same split-and-map rule as gain modes: "0;1" gives [Single, Multipoint].
					foreach (string s in my_tagged_data[TAG_SENSIBILITY_ACCEPTED_MODES].Split(SENSITIVITY_SEPARATOR))
					{
						if (int.TryParse(s, out int i))
						{
							switch (i)
							{
								case 0: l.Add(Probes.SensitivityMode.Single); break;
								case 1: l.Add(Probes.SensitivityMode.Multipoint); break;
							}
						}
					}
				}
				// The list is never returned empty. When nothing usable was found, including when
				// the tag is absent, it holds Multipoint alone.
				if (l.Count <= 0)
					l.Add(Probes.SensitivityMode.Multipoint);	//default in case protocol does not specify
				return l;
			}
		}
		#endregion

		#region CONSTRUCTORS
		internal ReplyGetGain(XmlReply xml_reply)
			: base(xml_reply)
		{ }
		#endregion
	}

	public class ReplyExpBoardSendData
		: ReplyResultDefaultConstructor<ReplyExpBoardSendData>
	{
		#region CONSTANTS
		const string TAG_HEX_RESPONSE = "hex_response";
		#endregion

		#region PROPERTIES
		/// <summary>
		/// Returned as the raw tag text; no hex decoding happens here.
		/// </summary>
		public string hex_response { get { return ParseTag(TAG_HEX_RESPONSE, string.Empty); } }
		#endregion

		#region CONSTRUCTORS
		internal ReplyExpBoardSendData(XmlReply xml_reply)
			: base(xml_reply)
		{ }
		#endregion
	}

	public class ReplyGetProbeCalib
		: ReplyResultDefaultConstructor<ReplyGetProbeCalib>
	{
		#region CONSTANTS
		const string TAG_CALIB = "calib";
		#endregion

		#region PROPERTIES
		private readonly char[] CALIB_SEPARATOR = new char[] { ';' };
		public System.Collections.Generic.List<float> calibration
		{
			get
			{
				System.Collections.Generic.List<float> l = new System.Collections.Generic.List<float>();
				if (my_tagged_data.ContainsKey(TAG_CALIB))
				{
					// Each piece is trimmed and parsed with the invariant culture, so '.' is the
					// decimal point regardless of machine settings. Example: "1.02; 0.98;" gives
					// [1.02, 0.98], and the empty trailing piece fails to parse and is skipped.
					foreach (string s in my_tagged_data[TAG_CALIB].Split(CALIB_SEPARATOR))
					{
						if (float.TryParse(s.Trim(),
								NumberStyles.Any,
								CultureInfo.InvariantCulture,
								out float f))
							l.Add(f);
					}
				}
				return l;
			}
		}
		#endregion

		#region CONSTRUCTORS
		internal ReplyGetProbeCalib(XmlReply xml_reply)
			: base(xml_reply)
		{ }
		#endregion
	}

	public class ReplyProbeAdjustmentSet
		: ReplyResultDefaultConstructor<ReplyProbeAdjustmentSet>
	{
		#region CONSTANTS
		const string TAG_ADJUSTMENT = "calib";
		#endregion

		#region PROPERTIES
		public ProbeAdjustment adjustment
		{
			get
			{
				// Reads the same calib tag as ReplyGetProbeCalib but hands the whole text to
				// ProbeAdjustment.Parse. If parsing fails, an adjustment with an empty value list
				// is returned instead of null.
				if (!ProbeAdjustment.Parse(ParseTag(TAG_ADJUSTMENT, string.Empty), out ProbeAdjustment a))
					a = new ProbeAdjustment(new System.Collections.Generic.List<double>());
				return a;
			}
		}
		#endregion

		#region CONSTRUCTORS
		internal ReplyProbeAdjustmentSet(XmlReply xml_reply)
			: base(xml_reply)
		{ }
		#endregion
	}

	public class ReplySetDataType
		: ReplyResultDefaultConstructor<ReplySetDataType>
	{
		#region CONSTANTS
		const string TAG_TYPE = "data";
		#endregion

		#region PROPERTIES
		public Probes.DataType data_type
		{
			get
			{
				// Only the exact, case-sensitive strings freq and time are recognised; any other
				// value, or a missing data tag, gives Mixed.
				Probes.DataType dt = Probes.DataType.Mixed;
				if (my_tagged_data.ContainsKey(TAG_TYPE))
				{
					if (String.Compare(my_tagged_data[TAG_TYPE], "freq") == 0)
						dt = Probes.DataType.Freq;
					else if (String.Compare(my_tagged_data[TAG_TYPE], "time") == 0)
						dt = Probes.DataType.Time;
				}
				return dt;
			}
		}
		#endregion

		#region CONSTRUCTORS
		internal ReplySetDataType(XmlReply xml_reply)
			: base(xml_reply)
		{ }
		#endregion
	}

	#endregion
}
