namespace ProbeSpecs
{
    /// <summary>
    /// A probe version or class number. The probe chip stores it as one character: '0'-'9' for
    /// 0-9 and 'A'-'Z' for 10-35. Two numberings are equal when their values are.
    /// </summary>
    public class ProbeNumbering
    {
        /// <summary>
        /// The number itself (database columns probeV/probeC). The named values above 35 are
        /// wildcards for the feature queries: "any/newest".
        /// </summary>
        public enum Id
        {
            UNKNOWN = 0,
            PROBE_VERSION_1 = 1,
            F1 = 100,
            HF_Ex = 101,
            SMP2 = 102,
            PROBE_VERSION_LAST = 255,
        }

        private const int MAX_CHAR_VALUE = 35;

        protected Id _value;

        public Id value { get { return _value; } }
        public uint value_uint { get { return (uint)_value; } }
        /// <summary>
        /// The one-character wire form; '?' for a value that has none.
        /// </summary>
        public char value_char
        {
            get
            {
                int v = (int)_value;
                if (v >= 0 && v <= 9) return (char)('0' + v);
                if (v > 9 && v <= MAX_CHAR_VALUE) return (char)('A' + v - 10);
                return '?';
            }
        }

        protected ProbeNumbering(int value)
        {
            _value = (Id)value;
        }

        protected ProbeNumbering(ProbeNumbering other)
        {
            _value = ReferenceEquals(other, null) ? Id.UNKNOWN : other._value;
        }

        /// <summary>
        /// Reads the device text: one character ('2', 'B') or a decimal number. Empty or anything
        /// else gives UNKNOWN (0).
        /// </summary>
        protected static int ParseValue(string text)
        {
            int value = (int)Id.UNKNOWN;
            string t = text == null ? string.Empty : text.Trim();
            if (t.Length == 1 && char.IsLetter(t[0]) && char.ToUpperInvariant(t[0]) <= 'Z')
            {
                value = char.ToUpperInvariant(t[0]) - 'A' + 10;
            }
            else if (!int.TryParse(t, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out value))
            {
                value = (int)Id.UNKNOWN;
            }
            return value;
        }

        public static bool operator ==(ProbeNumbering a, ProbeNumbering b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return ReferenceEquals(a, null) && ReferenceEquals(b, null);
            return a._value == b._value;
        }

        public static bool operator !=(ProbeNumbering a, ProbeNumbering b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            ProbeNumbering other = obj as ProbeNumbering;
            return !ReferenceEquals(other, null) && this == other;
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        /// <summary>
        /// The one-character form, as the probe chip stores it.
        /// </summary>
        public override string ToString()
        {
            return value_char.ToString();
        }
    }

    public class ProbeVersion : ProbeNumbering
    {
        public ProbeVersion(int value) : base(value)
        {
        }

        public ProbeVersion(ProbeVersion other) : base(other)
        {
        }

        public static ProbeVersion ParseFromString(string text)
        {
            return new ProbeVersion(ParseValue(text));
        }
    }

    public class ProbeClass : ProbeNumbering
    {
        public ProbeClass(int value) : base(value)
        {
        }

        public ProbeClass(ProbeClass other) : base(other)
        {
        }

        public static ProbeClass ParseFromString(string text)
        {
            return new ProbeClass(ParseValue(text));
        }
    }
}
