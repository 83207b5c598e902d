using FileSystem;
using System;
using System.IO;

namespace Firmware
{
  /// <summary>
  /// A binary ENCODED file and methods to validate it
  /// </summary>
  /// <remarks>
  /// Class to parse binary files encoded as ascii generated to update the boot loader
  ///
  /// The file starts with 'W' (0x57) and the bytes 23 to 26 store, big endian,
  /// the total length of the file
  /// </remarks>
  public class ExecutableBinEncoded : ExecutableFile, ICloneable
  {
    public static string USUAL_EXTENSION = "ENC";

    /// <summary>
    /// Create a new instance of this class
    /// </summary>
    /// <param name="file_path">The full path of the file</param>
    public ExecutableBinEncoded(string file_path)
      : base(file_path)
    {
      _extension_expected = USUAL_EXTENSION;
      _format = this.GetType();
    }

    /// <summary>
    /// Create a copy of a instance of <see cref="ExecutableBinPic24"/>
    /// </summary>
    /// <param name="original">The original instance</param>
    public ExecutableBinEncoded(ExecutableBinPic24 original)
      : base(original)
    {
    }

    /// <summary>
    /// Check more probable the file is an encoded binary firmware, taking into account it starts with a 'W' (0x57)
    /// and stores its own length
    /// </summary>
    /// <returns>true if the file seems to be an encoded binary, false otherwise</returns>
    public override bool IsWellFormatted()
    {
      bool well_formatted = false;

      // The header check reads 27 bytes, so a file of 27 bytes or fewer is rejected before it is
      // opened.
      long lSize = FileSystem.FileUtils.FileSize(this.path);
      if (lSize > 27)
      {
        using (FileStream fs = FileSystem.FileUtils.TryOpenFile(this.path, FileAccess.Read, FileShare.Read))
        {
          if (null != fs)
          {
            // Only the first 27 bytes are read: byte 0 for the marker and bytes 23 to 26 for the
            // stored length.
            byte[] data = new byte[27];
            fs.Read(data, 0, data.Length);
            // 87 is 'W' (0x57), the first byte of an encoded file.
            if (data[0] == 87)
            {
              byte[] bytes = new byte[4];
              Array.Copy(data, 23, bytes, 0, bytes.Length);
              // The stored length is big endian, so on a little endian host the bytes are reversed
              // before conversion. For example, bytes 00 00 10 00 give 4096.
              if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);   // convert big endian to little endian
              UInt32 file_length = BitConverter.ToUInt32(bytes, 0);
              // The file passes only when its stored length equals the actual size on disk.
              if (file_length == lSize)
              {
                well_formatted = true;
              }
            }
            fs.Close();
          }
        }
      }
      return well_formatted;
    }
  }
}
