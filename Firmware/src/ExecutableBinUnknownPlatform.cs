using System;

namespace Firmware
{
  /// <summary>
  /// A .BIN file (presumably containing firmware) and methods to validate it
  /// </summary>
  public class ExecutableBinUnknownPlatform : ExecutableFile, ICloneable
  {
    public static string USUAL_EXTENSION = "BIN";

    /// <summary>
    /// Create a new instance of this class
    /// </summary>
    /// <param name="file_path">The full path of the file</param>
    public ExecutableBinUnknownPlatform(string file_path)
      : base(file_path)
    {
      _extension_expected = USUAL_EXTENSION;
      _format = this.GetType();
    }

    /// <summary>
    /// Create a copy of a instance of <see cref="ExecutableBinUnknownPlatform"/>
    /// </summary>
    /// <param name="original">The original instance</param>
    public ExecutableBinUnknownPlatform(ExecutableBinUnknownPlatform original)
      : base(original)
    {
    }

    /// <summary>
    /// Check the file is not empty
    /// </summary>
    /// <returns>true if the file has not zero length, false otherwise</returns>
    public override bool IsWellFormatted()
    {
      bool well_formatted = false;

      // This is only a size check. Any non-empty file passes, whatever its content.
      if (FileSystem.FileUtils.FileSize(this.path) > 0)
      {
        well_formatted = true;
      }
      return well_formatted;
    }
  }
}
