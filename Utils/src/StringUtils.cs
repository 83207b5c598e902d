using System;
using System.Globalization;
using System.Text;

namespace Utils
{
    public static class StringUtils
    {
        /// <summary>Replaces each run of c with a single c.</summary>
        public static string CollapseDuplicatedChar(string s, char c)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == c && sb.Length > 0 && sb[sb.Length - 1] == c)
                    continue;
                sb.Append(s[i]);
            }
            return sb.ToString();
        }

        /// <summary>Frequency in Hz as readable text, e.g. "1.5 kHz" (as FrequencyFormatProvider).</summary>
        public static string FormatFrequency(double hz)
        {
            return FrequencyFormatProvider.Format(hz);
        }

        /// <summary>
        /// Compact duration text: "250ms" below one second (when decimals is 0), "60sec" up to a
        /// minute, "5min 30sec" up to an hour, "2h 15min" up to a day, then "3d 4h". decimals is
        /// the most decimals shown on the seconds.
        /// </summary>
        public static string FormatTimeSpan(TimeSpan ts, int decimals = 0)
        {
            string sign = ts < TimeSpan.Zero ? "-" : "";
            if (ts < TimeSpan.Zero) ts = ts.Negate();
            double s = ts.TotalSeconds;
            if (decimals == 0 && s < 1 && ts.Ticks != 0)
                return sign + Math.Round(ts.TotalMilliseconds).ToString(CultureInfo.InvariantCulture) + "ms";
            if (Math.Round(s, decimals) <= 60)
                return sign + Math.Round(s, decimals).ToString("0." + new string('#', Math.Max(0, decimals)), CultureInfo.InvariantCulture) + "sec";

            long secs = (long)Math.Round(s);
            if (secs <= 3600)
                return sign + Compose(secs / 60, "min", secs % 60, "sec");
            long mins = (long)Math.Round(s / 60);
            if (mins <= 24 * 60)
                return sign + Compose(mins / 60, "h", mins % 60, "min");
            long hours = (long)Math.Round(s / 3600);
            return sign + Compose(hours / 24, "d", hours % 24, "h");
        }

        private static string Compose(long major, string major_unit, long minor, string minor_unit)
        {
            return minor == 0 ? major + major_unit : major + major_unit + " " + minor + minor_unit;
        }

        /// <summary>True when s is not empty and holds only hex digits.</summary>
        public static bool IsHexString(string s)
        {
            if (string.IsNullOrEmpty(s))
                return false;
            foreach (char c in s)
            {
                if (!Uri.IsHexDigit(c))
                    return false;
            }
            return true;
        }

        /// <summary>Decodes hex pairs into bytes; false when hex is not an even-length hex string.</summary>
        public static bool StringToByteArray(string hex, out byte[] bytes)
        {
            bytes = null;
            if (hex == null || hex.Length % 2 != 0 || (hex.Length > 0 && !IsHexString(hex)))
                return false;
            bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            return true;
        }

        /// <summary>
        /// Reads a number with the invariant culture from a string or a boxed number (a DataRow
        /// cell). False (result 0) when there is no number.
        /// </summary>
        public static bool getDoubleInvariant(object value, out double result)
        {
            result = 0;
            if (value == null || value is DBNull)
                return false;
            string s = value as string;
            if (s != null)
                return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
            try
            {
                result = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception)
            {
                result = 0;
                return false;
            }
        }
    }
}
