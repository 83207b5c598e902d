using System;
using System.Globalization;

namespace Firmware
{
  /// <summary>
  /// Checks Intel HEX records one line at a time (":LLAAAATT[DD..]CC").
  /// </summary>
  public class IntelHexSerializer
  {
    private const string UNSUPPORTED_RECORD_TYPE = "UNSUPPORTED_RECORD_TYPE";

    /// <summary>
    /// Parses one record. Data, end-of-file and extended address records (types 00, 01, 02, 04)
    /// are handled; the start address records (03, 05) throw an exception whose Message is
    /// "UNSUPPORTED_RECORD_TYPE". A malformed record throws a FormatException.
    /// </summary>
    public void Deserialize(string record_line)
    {
      string line = record_line == null ? string.Empty : record_line.Trim();
      if (line.Length < 11 || line[0] != ':' || (line.Length - 1) % 2 != 0)
        throw new FormatException("Malformed HEX record: \"" + record_line + "\"");

      byte[] bytes = new byte[(line.Length - 1) / 2];
      for (int i = 0; i < bytes.Length; i++)
      {
        if (!byte.TryParse(line.Substring(1 + 2 * i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out bytes[i]))
          throw new FormatException("Non hexadecimal character in HEX record: \"" + record_line + "\"");
      }

      int data_length = bytes[0];
      if (bytes.Length != data_length + 5)
        throw new FormatException("HEX record length does not match its byte count: \"" + record_line + "\"");

      byte sum = 0;
      foreach (byte b in bytes)
        sum += b;
      if (sum != 0)
        throw new FormatException("HEX record checksum error: \"" + record_line + "\"");

      int record_type = bytes[3];
      switch (record_type)
      {
        case 0x00:
          break;
        case 0x01:
          if (data_length != 0)
            throw new FormatException("End of file record with data: \"" + record_line + "\"");
          break;
        case 0x02:
        case 0x04:
          if (data_length != 2)
            throw new FormatException("Extended address record without a 2 byte address: \"" + record_line + "\"");
          break;
        case 0x03:
        case 0x05:
          throw new Exception(UNSUPPORTED_RECORD_TYPE);
        default:
          throw new FormatException("Unknown HEX record type " + record_type + ": \"" + record_line + "\"");
      }
    }
  }
}
