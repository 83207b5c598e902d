using System;
using System.Globalization;

namespace GeoLoc
{
    /// <summary>
    /// Formats a position in decimal degrees for string.Format with "{0:gla&lt;n&gt;}" (latitude)
    /// or "{0:glo&lt;n&gt;}" (longitude). n = "1": plain decimal degrees in the current culture,
    /// e.g. "49.024243". Any other n: degrees and minutes with the hemisphere, as the NMEA
    /// ddmm.mmmm text, e.g. "4901.4546N" / "00207.7350W".
    /// </summary>
    public class GPSFormatProvider : IFormatProvider, ICustomFormatter
    {
        public object GetFormat(Type formatType)
        {
            return formatType == typeof(ICustomFormatter) ? this : null;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (format != null && format.Length >= 3 && arg is double && !double.IsNaN((double)arg) && !double.IsInfinity((double)arg) &&
                (format.StartsWith("gla", StringComparison.Ordinal) || format.StartsWith("glo", StringComparison.Ordinal)))
            {
                double degrees = (double)arg;
                bool latitude = format[2] == 'a';
                if (format.Substring(3) == "1")
                {
                    return degrees.ToString("0.000000", CultureInfo.CurrentCulture);
                }
                double abs = Math.Abs(degrees);
                int whole = (int)Math.Floor(abs);
                double minutes = Math.Round((abs - whole) * 60, 4);
                if (minutes >= 60)
                {
                    whole++;
                    minutes -= 60;
                }
                char hemisphere = latitude ? (degrees < 0 ? 'S' : 'N') : (degrees < 0 ? 'W' : 'E');
                return whole.ToString(latitude ? "00" : "000", CultureInfo.InvariantCulture) +
                    minutes.ToString("00.0000", CultureInfo.InvariantCulture) + hemisphere;
            }
            IFormattable formattable = arg as IFormattable;
            if (formattable != null)
            {
                return formattable.ToString(format, CultureInfo.CurrentCulture);
            }
            return arg == null ? string.Empty : arg.ToString();
        }
    }
}
