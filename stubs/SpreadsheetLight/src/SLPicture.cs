// Stands in for SpreadsheetLight.Drawing.SLPicture: an image file placed by SLDocument.InsertPicture.
namespace SpreadsheetLight.Drawing
{
    public class SLPicture
    {
        internal readonly string FileName;
        internal double Top, Left;

        public SLPicture(string fileName) { FileName = fileName; }

        /// <summary>Anchor in 0-based (fractional) rows and columns, as for charts; natural size.</summary>
        public void SetPosition(double top, double left) { Top = top; Left = left; }
    }
}
