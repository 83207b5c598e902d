using FileSystem;
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Firmware
{
  /// <summary>
  /// A Microchip binary file (PIC24) for Cylavan interphones hardware
  /// </summary>
  public class ExecutableBinPic24Cylavan : ExecutableBinPic24
  {
    public bool cylavan_tag_found { get { return _cylavan_tag_found; } }
    private bool _cylavan_tag_found;

    public int cylavan_tag_offset { get { return _cylavan_tag_offset; } }
    private int _cylavan_tag_offset = -1;
    /// <summary>
    /// This tag is searched for in the 2-of-4 byte layout, not as contiguous bytes.
    /// </summary>
    private const string CYLAVAN_TAG = "__BRAVEVIK'S__";
    public bool bin_info_parsed { get { return _bin_info_parsed; } }
    private bool _bin_info_parsed;
    private string _product_str = string.Empty;
    public string product_str { get { return _product_str; } }
    private FwVersionNumber _fw_version = new FwVersionNumber(0, 0, 0, ' ');
    public FwVersionNumber fw_version { get { return _fw_version; } }
    private DateTime _bin_date = DateTime.MinValue;
    public DateTime bin_date { get { return _bin_date; } }

    public ExecutableBinPic24Cylavan(string file_path)
      : base(file_path)
    {
      // Parsing happens at construction, so the info properties are filled in as soon as the
      // object exists. The field initializers have already run by this point.
      this.IsWellFormatted();
    }

    /// <summary>
    /// Check the file is a PIC24 binary containing the tag followed by the product, version and date info
    /// </summary>
    /// <returns>true if the file seems to be a tagged pic24 binary with its info, false otherwise</returns>
    public override bool IsWellFormatted()
    {
      bool well_formatted = false;
      // Flags are reset first so that a repeated call never leaves results from an earlier run.
      this._cylavan_tag_found = false;
      this._bin_info_parsed = false;
      if (base.IsWellFormatted())
      {
        this._cylavan_tag_found = this.FindString(CYLAVAN_TAG, out this._cylavan_tag_offset);
        string info;
        // Up to 100 characters are read starting at the tag itself, so parts[0] is the tag.
        if (this._cylavan_tag_found && this.ReadAsAsciiString(this._cylavan_tag_offset, 100, out info))
        {
          string[] parts = info.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
          // "__BRAVEVIK'S__ product fw_version Aug 15 2018 09:45:04
          if (parts.Length >= 6)
          {
            this._product_str = parts[1];
            this._fw_version = new FwVersionNumber(parts[2]);
            // Only parts 3 to 5 are used, for example "Aug 15 2018". A time token, if present, is
            // ignored. Parsing uses the invariant culture, and the result depends only on the date
            // being parsed.
            well_formatted = DateTime.TryParse(string.Format("{0} {1} {2}", parts[3], parts[4], parts[5]), CultureInfo.InvariantCulture, DateTimeStyles.None, out this._bin_date);
            this._bin_info_parsed = well_formatted;
          }
        }
      }
      return well_formatted;
    }

    /// <summary>  
    /// Show the state of current <see cref="ExecutableBinPic24Cylavan"/>
    /// </summary>
    /// <returns>The info as a mutiline string</returns>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine(String.Format("File {0}", Path.GetFileName(this.path)));
      if (!File.Exists(this.path))
      {
        sb.AppendLine("-Not found");
      }
      else if (!base.IsWellFormatted())
      {
        sb.AppendLine("Is not a correctly formatted PIC24 binary");
      }
      else
      {
        sb.AppendLine("Looks like a PIC24 binary");
        if (!this._cylavan_tag_found)
        {
          sb.AppendLine("Does not contain BRAVEVIK's tag");
        }
        else
        {
          sb.AppendLine(string.Format("BRAVEVIK's tag found at position {0}", this._cylavan_tag_offset));
          if (!this._bin_info_parsed)
          {
            sb.AppendLine("No extra info found");
          }
          else
          {
            sb.AppendLine(string.Format("Product str: {0}", this._product_str));
            sb.AppendLine(string.Format("Version:     {0}", this._fw_version.ToString()));
            sb.AppendLine(string.Format("Date:        {0}", this._bin_date.ToString("yyyy-MM-dd")));
          }
        }
      }
      return sb.ToString();
    }
  }
}
