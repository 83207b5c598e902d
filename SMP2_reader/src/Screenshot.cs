/*
 * Maps a capture name to a PNG file path under the configured local folder.
 */
using System;
using System.Drawing.Imaging;
using SMP2_reader.Properties;
using Utils;
using System.Net.Cache;
using System.IO;
using System.Windows.Forms;

namespace SMP2_reader
{
    class Screenshot
    {
      
        /// <summary>
        /// Example: for "CAPTURES/r1/a.jpg", every "CAPTURES/" is removed, which leaves folder "r1"
        /// and name "a", so the result is localPath combined with r1 and a.png.
        /// </summary>
        public static string getLocalPath(string screenshotName)
        {
            string localPath = Settings.Default.localPath;
            string reportName = screenshotName.Replace("CAPTURES/", "");
            string newFolder = Path.GetDirectoryName(reportName);
            string onlyImageName = Path.GetFileNameWithoutExtension(screenshotName);
            string localPathFileName = Path.Combine(Path.Combine(localPath, newFolder), onlyImageName + ".png");
            return localPathFileName;

        }

       
    }
}
