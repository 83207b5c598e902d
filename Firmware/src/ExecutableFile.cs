using System;
using System.IO;

namespace Firmware
{
  public abstract class ExecutableFile : ICloneable
  {
    /// <summary>
    /// The copy constructor and the equality operator read this field directly.
    /// </summary>
    private string _file_path = string.Empty;
    protected Type _format;
    protected string _extension_expected = string.Empty;

    public abstract bool IsWellFormatted();

    public Type format
    {
      get { return _format; }
    }

    public string extension_expected
    {
      get { return _extension_expected; }
    }

    public string extension_actual
    {
      get;
      private set;
    }

    public string path
    {
      get
      {
        return _file_path;
      }

      protected set
      {
        _file_path = value;
        // Setting the path always refreshes extension_actual, so the two never disagree.
        SetExtensionFromPath();
      }
    }

    protected ExecutableFile()
    {
      this.path = string.Empty;
    }


    protected ExecutableFile(string file_path)
    {
      this.path = file_path;
    }

    protected ExecutableFile(ExecutableFile file)
    {
      this.path = file._file_path;
      this._format = file.format;
      this._extension_expected = file.extension_expected;
    }

    /// <summary>
    /// Equals operator
    /// </summary>
    /// <param name="f1">A firmware file</param>
    /// <param name="f2">Another firmware file</param>
    /// <returns><see langword="true"/> if both parameters refers to the same file, <see langword="false"/> otherwise</returns>
    /// <remarks>
    /// Static equals used to compare C# nulls.
    /// </remarks>
    public static bool operator ==(ExecutableFile f1, ExecutableFile f2)
    {
      bool equals;
      // The casts to object force reference comparison. Using == on ExecutableFile here would call
      // this operator again and recurse.
      if (null == (object)f1 && null == (object)f2)       // both are C# null
        equals = true;
      else if (null == (object)f1 || null == (object)f2)  // one is null reference
        equals = false;
      else // no one is null
        equals =
          f1.extension_actual == f2.extension_actual
          && f1.extension_expected == f2.extension_expected
          && f1.format == f2.format
          && f1.path == f2.path
          ;

      return equals;
    }

    /// <summary>
    /// Different operator
    /// </summary>
    /// <param name="f1">A firmware file</param>
    /// <param name="f2">Another firmware file</param>
    /// <returns><see langword="false"/> if both parameters refers to the same file, <see langword="true"/> otherwise</returns>
    /// <remarks>
    /// Opposite to equals operator. Static methods used to be able to compare null values also
    /// </remarks>
    public static bool operator !=(ExecutableFile f1, ExecutableFile f2)
    {
      return !(f1 == f2);
    }

    /// <summary>
    /// Overrided <see cref="object.Equals"/>
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    /// <remarks>
    /// Rules obj == ExecutableBinEncoded.Clone() retun true
    /// </remarks>
    public override bool Equals(object obj)
    {
      ExecutableFile file = obj as ExecutableFile;
      return this == file;
    }

    /// <summary>
    /// Overrided <see cref="object.GetHashCode"/>
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode()
    {
      // Hashing only the path is consistent with equality, because equal files always share a
      // path.
      return (this.path.GetHashCode());
    }

    /// <summary>
    /// Create a copy of this instance
    /// </summary>
    /// <returns></returns>
    public object Clone()
    {
      // A shallow copy is enough because every field is a string or a Type. It keeps the same
      // format, so the copy compares equal to the original.
      return this.MemberwiseClone();
    }

    /// <summary>
    /// Set the property exactly_extension with the extension of path
    /// </summary>
    private void SetExtensionFromPath()
    {
      // The extension keeps its leading dot, for example ".BIN", while extension_expected has
      // none.
      extension_actual = System.IO.Path.GetExtension(_file_path);
    }

  }
}
