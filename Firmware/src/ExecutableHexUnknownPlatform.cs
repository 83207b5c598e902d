using FileSystem;
using System;
using System.IO;

namespace Firmware
{
  /// <summary>
  /// A .HEX file (presumably containing firmware) and methods to validate it
  /// </summary>
  public class ExecutableHexUnknownPlatform : ExecutableFile, ICloneable
  {
    public static string USUAL_EXTENSION = "HEX";

    /// <summary>
    /// Create a new instance of this class
    /// </summary>
    /// <param name="file_path">The full path of the file</param>
    public ExecutableHexUnknownPlatform(string file_path)
      : base(file_path)
    {
      _extension_expected = USUAL_EXTENSION;
      _format = this.GetType();
    }

    /// <summary>
    /// Create a copy of a instance of <see cref="ExecutableBinUnknownPlatform"/>
    /// </summary>
    /// <param name="original">The original instance</param>
    public ExecutableHexUnknownPlatform(ExecutableBinUnknownPlatform original)
      : base(original)
    {
    }

    /// <summary>
    /// Check the file contains printable characters and empty lines
    /// </summary>
    /// <returns>true if the file seems a .HEX, false otherwise</returns>
    public override bool IsWellFormatted()
    {
      bool well_formatted = false;

      long lSize = FileSystem.FileUtils.FileSize(this.path);
      // An empty file is never treated as a HEX file.
      if (lSize > 0)
      {
        using (FileStream fs = FileSystem.FileUtils.TryOpenFile(this.path, FileAccess.Read, FileShare.Read))
        {
          if (null != fs)
          {
            int count = 0;
            // Starts as true, so any byte outside the allowed set switches it off and ends both
            // loops.
            well_formatted = true;
            const int BUFF_SIZE = 100 * 1024;
            byte[] data = new byte[BUFF_SIZE];
            do
            {
              int read = fs.Read(data, 0, data.Length);
              // Shrinking the buffer to the bytes actually read keeps the scan on fresh data only.
              // After a short read, later reads are limited to that smaller size.
              Array.Resize(ref data, read);
              for (int i = 0; well_formatted && i < read; i++)
              {
                // CR and LF are allowed so that line breaks pass. Every other byte must be
                // printable ASCII, from 32 to 126.
                if (data[i] != 0x0A && data[i] != 0x0D)   // LF ?  CR ?
                {
                  if (data[i] < 32 || data[i] > 126)      // Printable ASCII characters
                  {
                    well_formatted = false;
                  }
                }
              }
              count += read;
            } while (well_formatted && count < lSize);
            fs.Close();
          }
        }
      }
      return well_formatted;
    }

    /// <summary>
    /// Deeply check the file without knowing the platform should use and return <see langword="true"/> if all the records are HEX OK and no other
    /// </summary>
    /// <returns><see langword="true"/> if all the records in the file are OK, <see langword="false"/> otherwise</returns>
    public bool HexFormatIsCorrect()
    {
      bool well_formatted = false;

      using (StreamReader sr = new StreamReader(this.path))
      {
        if (null != sr)
        {
          IntelHexSerializer parser = new IntelHexSerializer();
          bool eof = false;
          bool error = false;
          do
          {
            string line = sr.ReadLine();
            // Reading stops at the first empty line as well as at the end of the stream.
            if (string.IsNullOrEmpty(line))
              eof = true;
            else
            {
              try
              {
                parser.Deserialize(line);
              }
              catch (Exception ex)
              {
                // Records the parser reports as unsupported are tolerated. Any other parse error
                // fails the whole file.
                if (ex.Message != "UNSUPPORTED_RECORD_TYPE") // some records like the bootloader part might be desired to ignored           
                  error = true;
              }
            }
          } while (!eof && !error);
          sr.Close();
          // The file is accepted only when reading reached the end without a rejected record.
          if (eof && !error)
          {
            well_formatted = true;
          }
        }
      }
      return well_formatted;
    }
  }
}
