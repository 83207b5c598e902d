using System;
using System.Globalization;

namespace Firmware
{
  /// <summary>
  /// Firmware version "major.minor.build" with an optional one-letter suffix (' ' when none).
  /// Ordered by major, then minor, then build, then suffix. 0.0.0 means "unknown".
  /// </summary>
  public class FwVersionNumber
  {
    private readonly int major;
    private readonly int minor;
    private readonly int build;
    private readonly char suffix;

    public FwVersionNumber(int major, int minor, int build)
      : this(major, minor, build, ' ')
    {
    }

    public FwVersionNumber(int major, int minor, int build, char suffix)
    {
      this.major = major;
      this.minor = minor;
      this.build = build;
      this.suffix = suffix;
    }

    /// <summary>
    /// Parses "1.73.0", "1.23" (build 0) or "1.2.3b" (suffix 'b'). Throws FormatException on
    /// anything else.
    /// </summary>
    public FwVersionNumber(string text)
    {
      if (text == null)
        throw new ArgumentNullException("text");
      string[] parts = text.Trim().Split('.');
      if (parts.Length < 2 || parts.Length > 3)
        throw new FormatException("Not a firmware version: \"" + text + "\"");

      char suffix = ' ';
      string last = parts[parts.Length - 1];
      if (last.Length > 1 && char.IsLetter(last[last.Length - 1]))
      {
        suffix = last[last.Length - 1];
        parts[parts.Length - 1] = last.Substring(0, last.Length - 1);
      }
      this.major = ParsePart(parts[0], text);
      this.minor = ParsePart(parts[1], text);
      this.build = parts.Length > 2 ? ParsePart(parts[2], text) : 0;
      this.suffix = suffix;
    }

    private static int ParsePart(string part, string text)
    {
      int value;
      if (!int.TryParse(part.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out value))
        throw new FormatException("Not a firmware version: \"" + text + "\"");
      return value;
    }

    /// <summary>
    /// Null sorts before any version; two nulls are equal.
    /// </summary>
    private static int Compare(FwVersionNumber a, FwVersionNumber b)
    {
      if (ReferenceEquals(a, null)) return ReferenceEquals(b, null) ? 0 : -1;
      if (ReferenceEquals(b, null)) return 1;
      int c = a.major.CompareTo(b.major);
      if (c == 0) c = a.minor.CompareTo(b.minor);
      if (c == 0) c = a.build.CompareTo(b.build);
      if (c == 0) c = a.suffix.CompareTo(b.suffix);
      return c;
    }

    public static bool operator <(FwVersionNumber a, FwVersionNumber b) { return Compare(a, b) < 0; }
    public static bool operator >(FwVersionNumber a, FwVersionNumber b) { return Compare(a, b) > 0; }
    public static bool operator <=(FwVersionNumber a, FwVersionNumber b) { return Compare(a, b) <= 0; }
    public static bool operator >=(FwVersionNumber a, FwVersionNumber b) { return Compare(a, b) >= 0; }
    public static bool operator ==(FwVersionNumber a, FwVersionNumber b) { return Compare(a, b) == 0; }
    public static bool operator !=(FwVersionNumber a, FwVersionNumber b) { return Compare(a, b) != 0; }

    public override bool Equals(object obj)
    {
      FwVersionNumber other = obj as FwVersionNumber;
      return !ReferenceEquals(other, null) && Compare(this, other) == 0;
    }

    public override int GetHashCode()
    {
      return ((major * 1000 + minor) * 1000 + build) ^ suffix.GetHashCode();
    }

    public override string ToString()
    {
      string text = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", major, minor, build);
      return suffix == ' ' ? text : text + suffix;
    }
  }
}
