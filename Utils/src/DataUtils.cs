using System;
using System.Globalization;
using System.Text;

namespace Utils
{
    public static class DataUtils
    {
        /// <summary>
        /// Yes/no/unknown. Callers spell each value several ways; the aliases of one group share
        /// one value. The unknown group is 0, so an uninitialised field reads as unknown.
        /// </summary>
        public enum TriStateBool
        {
            Unknown = 0,
            Undetermined = Unknown,
            UNDEFINED = Unknown,
            DontKnow = Unknown,
            True = 1,
            TRUE = True,
            Yes = True,
            False = 2,
            FALSE = False,
            No = False
        }

        /// <summary>Invariant text of the value, read back with NumberStyles.Number.</summary>
        public static string ToLongString(long value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Invariant text of the value in plain notation (no exponent), so that it parses back
        /// with NumberStyles.Number. Round-trip digits are kept.
        /// </summary>
        public static string ToLongString(float value)
        {
            if (float.IsNaN(value) || float.IsInfinity(value))
                return value.ToString(CultureInfo.InvariantCulture);
            string r = value.ToString("R", CultureInfo.InvariantCulture);
            int e = r.IndexOfAny(new char[] { 'E', 'e' });
            if (e < 0)
                return r;

            int exponent = int.Parse(r.Substring(e + 1), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
            string mantissa = r.Substring(0, e);
            bool negative = mantissa.StartsWith("-");
            if (negative) mantissa = mantissa.Substring(1);
            int dot = mantissa.IndexOf('.');
            string digits = dot < 0 ? mantissa : mantissa.Remove(dot, 1);
            int int_len = (dot < 0 ? mantissa.Length : dot) + exponent;

            StringBuilder sb = new StringBuilder();
            if (negative) sb.Append('-');
            if (int_len <= 0)
            {
                sb.Append("0.").Append('0', -int_len).Append(digits);
            }
            else if (int_len >= digits.Length)
            {
                sb.Append(digits).Append('0', int_len - digits.Length);
            }
            else
            {
                sb.Append(digits, 0, int_len).Append('.').Append(digits, int_len, digits.Length - int_len);
            }
            return sb.ToString();
        }
    }
}
