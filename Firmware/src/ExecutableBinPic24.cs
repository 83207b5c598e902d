using System;
using System.IO;
using System.Text;
using System.Linq;

namespace Firmware
{
  /// <summary>
  /// A .BIN file and methods to validate it
  /// </summary>
  public class ExecutableBinPic24 : ExecutableBinUnknownPlatform, ICloneable
  {
    /// <summary>
    /// Create a new instance of this class
    /// </summary>
    /// <param name="file_path">The full path of the file</param>
    public ExecutableBinPic24(string file_path)
      : base(file_path)
    {
      _extension_expected = USUAL_EXTENSION;
      _format = this.GetType();
    }

    /// <summary>
    /// Create a copy of a instance of <see cref="ExecutableBinPic24"/>
    /// </summary>
    /// <param name="original">The original instance</param>
    public ExecutableBinPic24(ExecutableBinPic24 original)
      : base(original)
    {
    }

    /// <summary>
    /// Check more probable the file is a PIC24 binary taking into account all instructions are 24bit and
    /// 4th byte has to be 0 or 255
    /// </summary>
    /// <returns>true if the file seems to be a pic24 binaryt, false otherwise</returns>
    public override bool IsWellFormatted()
    {
      bool well_formatted = false;
      // The buffer size is a multiple of 4, so every full chunk starts on an instruction boundary
      // and index i within a chunk keeps the same alignment as in the file.
      byte[] data = new byte[100 * 1024];
      FileStream fs;
      if (base.IsWellFormatted())
      {
        long lSize = FileSystem.FileUtils.FileSize(this.path);
        fs = FileSystem.FileUtils.TryOpenFile(this.path, FileAccess.Read, FileShare.None);
        if (null != fs)
        {
          long count = 0;
          well_formatted = true;
          int read_now;
          do
          {
            read_now = fs.Read(data, 0, data.Length);
            count += read_now;
            // Each 4-byte instruction word has its high byte at positions 3, 7, 11 and so on. That
            // byte must be 0x00 or 0xFF.
            for (int i = 3; well_formatted && i < read_now; i += 4)
            {
              well_formatted = data[i] == 0x00 || data[i] == 0xff;
            }
          } while (well_formatted && count < lSize && read_now > 0);
          fs.Close();
          // The file is accepted only if every byte up to the recorded size was actually read.
          well_formatted &= (count == lSize);
        }
      }
      return well_formatted;
    }

    /// <summary>
    /// Try to find a string inside the binary file
    /// </summary>
    /// <param name="needle">The string looking for</param>
    /// <param name="offset">Store the position of the first ocurrence in the file if the string is found in the file</param>
    /// <returns>true if succeed, false otherwise</returns>
    /// <remarks>If the function succeed <paramref name="offset"/> contains the position of the first occurrence of <paramref name="needle"/></remarks>
    public bool FindString(string needle, out int offset)
    {
      bool found = false;
      offset = -1;
      byte[] data = new byte[100 * 1024];
      FileStream fs;
      long lSize = FileSystem.FileUtils.FileSize(this.path);
      // An empty needle or an empty file never matches, and offset stays -1.
      if (!string.IsNullOrEmpty(needle) && lSize > 0)
      {
        fs = FileSystem.FileUtils.TryOpenFile(this.path, FileAccess.Read, FileShare.None);
        if (null != fs)
        {
          int file_offset = 0;
          int read_now;
          int i;
          // The needle is encoded with the system default code page, which must match how the
          // string was stored in the file.
          byte[] abs = Encoding.Default.GetBytes(needle);
          int abs_idx = 0;
          do
          {
            read_now = fs.Read(data, 0, data.Length);
            // Instructions are 24bit so only the first two bytes of every 4 hold string data
            for (i = 0; !found && i < read_now; i++)
            {
              // Bytes at positions 2 and 3 of every 4-byte word are skipped, so only bytes 0 and 1
              // are compared. The position is taken from the chunk index, which relies on the
              // chunk size being a multiple of 4.
              if ((i + 1) % 4 == 0)
              {
                // skip
              }
              else if ((i + 2) % 4 == 0)
              {
                // skip
              }
              else if (data[i] == abs[abs_idx])
              {
                abs_idx++;
                // The offset is recorded at the first matching byte. A mismatch resets both the
                // match index and the offset.
                if (abs_idx == 1)
                  offset = file_offset + i;
              }
              else
              {
                abs_idx = 0;
                offset = -1;
              }
              if (abs_idx == abs.Length)
                found = true;
            }
            // A match may span a chunk boundary, because the match index carries over to the next
            // chunk.
            file_offset += read_now;
          } while (!found && file_offset < lSize && read_now > 0);
          fs.Close();
        }
      }
      return found;
    }

    /// <summary>
    /// Try to parse an scii string from a position in a .bin file
    /// </summary>
    /// <param name="offset">Position in the file where the string should start (0 based index)</param>
    /// <param name="max_chars">Maximun number of characters (not bytes) to read if found</param>
    /// <param name="result">The ascii string found at <paramref name="offset"/> on the file</param>
    /// <returns><see langword="true"/> if the string was read, <see langword="false"/> otherwise</returns>
    public bool ReadAsAsciiString(int offset, int max_chars, out string result)
    {
      bool succeed = false;
      // Only 2 of every 4 bytes hold text, so about twice max_chars bytes are read. For example,
      // 100 characters need 201 bytes, and at least 4 bytes are always read.
      byte[] whole_data = new byte[max_chars <= 2 ? 4 : max_chars * 2 + 1];
      FileStream fs;
      long lSize = FileSystem.FileUtils.FileSize(this.path);
      result = string.Empty;
      if (offset >= 0 && offset < lSize)
      {
        fs = FileSystem.FileUtils.TryOpenFile(this.path, FileAccess.Read, FileShare.None);
        if (null != fs)
        {
          fs.Seek(offset, SeekOrigin.Begin);
          int read = fs.Read(whole_data, 0, whole_data.Length);
          Array.Resize(ref whole_data, read);
          byte[] interesting_data = Enumerable.ToArray(Enumerable.Repeat((byte)0x00, max_chars));   // Copy of whole_data but removing instruction garbage
          int idx = 0;
          for (int i = 0; i < whole_data.Length && idx < interesting_data.Length; i++)
          {
            // Skipping is based on the absolute file position (offset + i), so reading can start
            // at any alignment.
            if ((offset + i + 1) % 4 == 0)
            {
              // skip
            }
            else if ((offset + i + 2) % 4 == 0)
            {
              // skip
            }
            else
            {
              interesting_data[idx] = whole_data[i];
              idx++;
            }
          }
          fs.Close();
          // The result can be shorter than max_chars when the end of the file is reached first.
          Array.Resize(ref interesting_data, idx);
          if (interesting_data.Length > 0)
          {
            bool all_printable = true;
            const char MIN_PRINTABLE_ASCII = (char)32;
            const char MAX_PRINTABLE_ASCII = (char)126;
            for (int i = 0; all_printable && i < interesting_data.Length; i++)
            {
              // A non-printable byte after the first character ends the string there. A
              // non-printable first byte fails the whole read.
              if (interesting_data[i] < MIN_PRINTABLE_ASCII || interesting_data[i] > MAX_PRINTABLE_ASCII)
                if (i > 0)
                {
                  // this means the string finish here
                  Array.Resize(ref interesting_data, i);
                }
                else
                {
                  all_printable = false;
                }
              else
              {
                all_printable = true;
              }
            }
            if (all_printable)
            {
              // Text is decoded with the system default code page, the same one FindString uses.
              result = Encoding.Default.GetString(interesting_data);
              succeed = true;
            }
          }
        }
      }
      return succeed;
    }
  }
}
