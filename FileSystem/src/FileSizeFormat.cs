using System;
using System.Globalization;

namespace FileSystem
{
    public static class FileInfoFormatString
    {
        private static readonly string[] UNITS = { "B", "KB", "MB", "GB", "TB", "PB" };

        /// <summary>A byte count as readable text with a 1024-based unit, e.g. "512 B", "1.5 MB".</summary>
        public static string GetReadableDiskSpace(long bytes)
        {
            double value = bytes;
            int unit = 0;
            while (Math.Abs(value) >= 1024 && unit < UNITS.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            return value.ToString("0.##", CultureInfo.InvariantCulture) + " " + UNITS[unit];
        }
    }

    /// <summary>Custom format "fs": a byte count as readable size. Other formats are formatted normally.</summary>
    public class FileSizeFormatProvider : IFormatProvider, ICustomFormatter
    {
        public object GetFormat(Type formatType)
        {
            return formatType == typeof(ICustomFormatter) ? this : null;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (format == "fs" && arg is IConvertible && !(arg is string) && !(arg is bool))
                return FileInfoFormatString.GetReadableDiskSpace(Convert.ToInt64(arg, CultureInfo.InvariantCulture));
            IFormattable f = arg as IFormattable;
            if (f != null)
                return f.ToString(format, CultureInfo.CurrentCulture);
            return arg != null ? arg.ToString() : string.Empty;
        }
    }

    /// <summary>A local folder the device's files are synchronised with. Touches no disk.</summary>
    public class LocalWatchedFolder
    {
        private readonly string _path;

        public LocalWatchedFolder(string path)
        {
            _path = path;
        }

        public string path
        {
            get { return _path; }
        }
    }
}
