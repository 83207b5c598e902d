using System;
using System.Globalization;

namespace Utils
{
    /// <summary>
    /// Custom format "f": a frequency in Hz (any number, or a numeric string) as text with a
    /// scaled unit, e.g. "50 Hz", "1.5 kHz", "400 kHz", "2.45 GHz" (up to 3 decimals,
    /// invariant). Any other format is formatted normally.
    /// </summary>
    public class FrequencyFormatProvider : IFormatProvider, ICustomFormatter
    {
        public object GetFormat(Type formatType)
        {
            return formatType == typeof(ICustomFormatter) ? this : null;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            double hz;
            if (format == "f" && NumberFormatting.TryGetDouble(arg, out hz))
                return Format(hz);
            return NumberFormatting.Default(format, arg);
        }

        internal static string Format(double hz)
        {
            double abs = Math.Abs(hz);
            string unit = "Hz";
            if (abs >= 1e9) { hz /= 1e9; unit = "GHz"; }
            else if (abs >= 1e6) { hz /= 1e6; unit = "MHz"; }
            else if (abs >= 1e3) { hz /= 1e3; unit = "kHz"; }
            return hz.ToString("0.###", CultureInfo.InvariantCulture) + " " + unit;
        }
    }

    /// <summary>
    /// Custom format "t": a number of seconds (any number, or a numeric string) as compact
    /// duration text, in the style of StringUtils.FormatTimeSpan, e.g. "0.5sec", "6min".
    /// Any other format is formatted normally.
    /// </summary>
    public class TimeNumberFormatProvider : IFormatProvider, ICustomFormatter
    {
        public object GetFormat(Type formatType)
        {
            return formatType == typeof(ICustomFormatter) ? this : null;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            double seconds;
            if (format == "t" && NumberFormatting.TryGetDouble(arg, out seconds))
                return StringUtils.FormatTimeSpan(TimeSpan.FromSeconds(seconds), 3);
            return NumberFormatting.Default(format, arg);
        }
    }

    internal static class NumberFormatting
    {
        internal static bool TryGetDouble(object arg, out double value)
        {
            value = 0;
            string s = arg as string;
            if (s != null)
                return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                    || double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
            if (arg is IConvertible && !(arg is bool) && !(arg is char) && !(arg is DateTime))
            {
                try
                {
                    value = Convert.ToDouble(arg, CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        internal static string Default(string format, object arg)
        {
            IFormattable f = arg as IFormattable;
            if (f != null)
                return f.ToString(format, CultureInfo.CurrentCulture);
            return arg != null ? arg.ToString() : string.Empty;
        }
    }
}
