using System.Drawing;

namespace Smp.Properties
{
    /// <summary>
    /// Images of FormUpdatePaused. The originals are not in the repository: blank placeholders
    /// of the same role (check boxes, alert icon, SMP2 warning picture).
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap _1452871630_check_box_outline_blank { get { return new Bitmap(24, 24); } }
        internal static Bitmap _1452871617_check_box_outline { get { return new Bitmap(24, 24); } }
        internal static Bitmap _1452871686_alert { get { return new Bitmap(24, 24); } }
        internal static Bitmap SMP2_warning_icon1 { get { return new Bitmap(128, 128); } }
    }
}
