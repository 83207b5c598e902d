using System;

namespace Firmware
{
  /// <summary>
  /// Base class to store the info of an .ELF specs file
  /// </summary>
  /// <remarks>
  /// ELF -> Executable Linkable Format
  /// .AXF is a derive from the more generic ELF format
  /// </remarks>
  public abstract class ExecutableArmAxf : ExecutableFile, ICloneable
  {
    public static string USUAL_EXTENSION = "AXF";

    protected ExecutableArmAxf(string file_path)
      : base(file_path)
    {
      _extension_expected = USUAL_EXTENSION;
      _format = this.GetType();
    }

    public ExecutableArmAxf(ExecutableBinPic24 original)
      : base(original)
    {
    }

    /// <summary>
    /// Try to part a .AXF and get a <see cref="Elf"/> instance with some AXF info if possible
    /// </summary>
    /// <param name="axf">If result is <see langword="true"/> stores a <see cref="Elf"/> instance with some axf file info</param>
    /// <returns><see langword="true"/> if succeed, <see langword="false"/>otherwise</returns>
    public bool AxfFileParsed(out Elf axf)
    {
      bool parsed = false;
      axf = null;
      try
      {
        // The parse can throw on a malformed file. The catch below turns that into a false result.
        axf = Elf.FromFile(this.path);

        // The file must start with the ELF identification bytes 0x7F 'E' 'L' 'F'.
        if (axf.Magic.Length == 4
          && axf.Magic[0] == 0x7f
          && axf.Magic[1] == 0x45 // E
          && axf.Magic[2] == 0x4c // L
          && axf.Magic[3] == 0x46 // F
          )
        parsed = true;
      }
      catch
      {
        parsed = false;
      }
      return parsed;
    }
  }

  /// <summary>
  /// A 32 bit .AXF file and methods to validate it
  /// </summary>
  public class ExecutableArmAxf32bit : ExecutableArmAxf, ICloneable
  {
    /// <summary>
    /// Create a new instance of this class
    /// </summary>
    /// <param name="file_path">The full path of the file</param>
    public ExecutableArmAxf32bit(string file_path)
      : base(file_path)
    {
      _format = this.GetType();
    }

    /// <summary>
    /// Create a copy of a instance of <see cref="ExecutableBinPic24"/>
    /// </summary>
    /// <param name="original">The original instance</param>
    public ExecutableArmAxf32bit(ExecutableBinPic24 original)
      : base(original)
    {
    }

    /// <summary>
    /// Check more probable the file is an .AXF 32 bit, looking at the contect of th file searching for ARM AXF
    /// </summary>
    /// <returns>true if the file seems to be a 32 bit .AXF, false otherwise</returns>
    public override bool IsWellFormatted()
    {
      bool well_formatted = false;
      try
      {
        Elf axf;
        // A 32 bit file must be ELF, 32 bit, little endian and built for ARM. Any other
        // combination is rejected.
        if (AxfFileParsed(out axf)
          && axf.bits == Elf.Bits.B32
          && axf.endian == Elf.Endian.Le
          && axf.Header.Machine == Elf.Machine.Arm
          )
        {
          well_formatted = true;
        }
      }
      catch
      {
        well_formatted = false;
      }
      return well_formatted;
    }
  }

  /// <summary>
  /// A 64 bit .AXF file and methods to validate it
  /// </summary>
  public class ExecutableArmAxf64bit : ExecutableArmAxf, ICloneable
  {
    /// <summary>
    /// Create a new instance of this class
    /// </summary>
    /// <param name="file_path">The full path of the file</param>
    public ExecutableArmAxf64bit(string file_path)
      : base(file_path)
    {
      _format = this.GetType();
    }

    /// <summary>
    /// Create a copy of a instance of <see cref="ExecutableBinPic24"/>
    /// </summary>
    /// <param name="original">The original instance</param>
    public ExecutableArmAxf64bit(ExecutableBinPic24 original)
      : base(original)
    {
    }

    /// <summary>
    /// Check more probable the file is an .AXF 64 bit, looking at the contect of th file searching for ARM AXF
    /// </summary>
    /// <returns>true if the file seems to be a 64 bit .AXF, false otherwise</returns>
    public override bool IsWellFormatted()
    {
      bool well_formatted = false;
      try
      {
        Elf axf;
        // A 64 bit file must be ELF, 64 bit, little endian and built for AArch64.
        if (AxfFileParsed(out axf)
          && axf.bits == Elf.Bits.B64
          && axf.endian == Elf.Endian.Le
          && axf.Header.Machine == Elf.Machine.Aarch64
          )
        {
          well_formatted = true;
        }
      }
      catch
      {
        well_formatted = false;
      }
      return well_formatted;
    }
  }
}
