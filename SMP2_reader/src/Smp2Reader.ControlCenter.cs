/*
 * Handles the Control Center panel. A chosen picture is resized to fit 266×200 and saved as
 * temp.png under the local path, and the picture box then loads that file. An address search calls
 * the page script codeAddress in the embedded browser. A server query maps the reply text to a
 * status code, and a separate helper builds a lowercase hexadecimal signature from two strings.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Net;
using System.IO;
using System.Xml.Serialization;
using Smp;
using Smp2Commands;
using Utils;

namespace SMP2_reader
{
    public partial class Smp2Reader
    {
        private void buttonCCUploadPicture_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialogImage = new OpenFileDialog();
            if (openFileDialogImage.ShowDialog() == DialogResult.OK)
            {
                string imagePath = System.IO.Path.Combine(Properties.Settings.Default.localPath, "temp.png");
                // The picture keeps its aspect ratio and is written as PNG to one fixed path, so
                // each later upload overwrites the same temp.png that ImageLocation points to.
                pictureBoxControlCenter.Image = new Bitmap(openFileDialogImage.FileName);
                pictureBoxControlCenter.Image = ImageManipulation.ResizeImageKeepAspect(266, 200, pictureBoxControlCenter.Image);
                pictureBoxControlCenter.Image.Save(imagePath, System.Drawing.Imaging.ImageFormat.Png);
                pictureBoxControlCenter.ImageLocation = imagePath;
                GuiUtils.EnableControl(buttonRemovePicture);
            }
        }

        private void searchAddress(string address)
        {
            webBrowserControlCenter.Document.InvokeScript("codeAddress", new object[] { address });

            //this reactivates the browser control
            webBrowserControlCenter.Select();
        }

        private void buttonCCSearchCoordinates_Click(object sender, EventArgs e)
        {
            // The query joins address and city with a comma and a space; for example "A" and "B"
            // give "A, B".
            searchAddress(textBoxCCAddress.Text + ", " + textBoxCCCity.Text);
        }

        // control center
        private int checkControlCenterVersion()
        {
            try
            {
                var reader = new StreamReader(WebRequest.Create(Properties.Settings.Default.Control_server_path).GetResponse().GetResponseStream());
                string ret = reader.ReadToEnd();
                reader.Close();
                // The checks run in this order, so a reply containing both markers yields 2. Any
                // exception, such as a failed request, yields 0, the same value as an ordinary
                // reply.
                if (ret.Contains("NO DATA RECEIVED"))
                    return 2;
                if (ret.Contains("User validation error"))
                    return 1;
                return 0;
            }
            catch
            {
                return 0;
            }
        }

        string signature_generator(string str_1, string str_2)
        {
            ulong Hash1 = 0;
            ulong Hash2 = 0;
            uint uiRandomSeed = 0x6F1;	// init DosSeed

            // Each string is hashed on its own as a sum of character code times a weight that
            // starts at 0x6F1 and grows by 379 per character. For example, "AB" gives 65×1777 +
            // 66×2156 = 257801, and the 16-bit mask below keeps 61193.
            foreach (char c in str_1)
            {
                Hash1 += (ulong)c * uiRandomSeed;
                uiRandomSeed += 379;
            }

            Hash1 = Hash1 & 0xFFFF;

            // The weight is reset so that the second string is weighted exactly as the first one
            // was.
            uiRandomSeed = 0x6F1;

            foreach (char c in str_2)
            {
                Hash2 += (ulong)c * uiRandomSeed;
                uiRandomSeed += 379;
            }

            Hash2 = Hash2 & 0xFFFF;

            // Both 16-bit hashes are XORed with constants, complemented, shifted and combined, and
            // the cast keeps the low 32 bits. Formatting with "X" drops leading zeros, so the
            // result may be shorter than eight characters.
            uint final_hash = (uint)((Hash1 ^ 0xC4C9 | ~(Hash2 ^ 0x9A1D) << 16) ^ (~(Hash2 ^ 0x10E7 | ~(Hash1 ^ 0xDCF2) << 16)));
            return final_hash.ToString("X").ToLower();
        }
    }
}
