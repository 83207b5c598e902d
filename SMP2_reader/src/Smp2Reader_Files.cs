/*
 * Turns downloaded screenshot files into displayable PNGs, and toggles the check state of every
 * row in a list view. OnImageDownloadComplete marshals the download result to the UI thread. There
 * GUI_OnImageDownloadedShow converts the file through formatImage, shows it and sets the progress
 * bar to 100, which reopens the snapshot list to clicks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Smp;
using FileSystem;
using Utils;
using System.IO;


namespace SMP2_reader
{
    public partial class Smp2Reader : Form
    {
        /// <summary>
        /// Loads the raw download, swaps its colour channels from BGR to RGB, applies
        /// Rotate90degreesFlipX and saves it as PNG at the local path derived from the remote path.
        /// It then calls FileDeleteSafe on the raw file with a 2-second timeout. Any exception
        /// returns an empty string.
        /// </summary>
        private string formatImage(DataFile imageFile)
        {
            try
            {
                string original_path = imageFile.local_path;
                Bitmap aux = new Bitmap(original_path);

                ImageManipulation.SwapColorInfoBgrToRgb(aux);
                ImageManipulation.Rotate90degreesFlipX(aux);

                string path = Screenshot.getLocalPath(imageFile.remote_path);

                if (!Directory.Exists(Path.GetDirectoryName(path)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                }

                aux.Save(path, System.Drawing.Imaging.ImageFormat.Png);
                aux.Dispose();

                if (!FileUtils.FileDeleteSafe(original_path, new TimeSpan(0, 0, 2)))
                {
                    DebugUtils.Trace("Image temp file has not been deleted ");
                }

                return path;
            }
            catch
            {
                return "";
            }
        }

        private void GUI_OnImageDownloadedShow(FileOpCompleteEventArgs event_args)
        {
            if (event_args.is_synchronized)
            {
                pictureBoxScreenshots.ImageLocation = formatImage(event_args.data_file);
                FileUtils.FileDeleteSafe(event_args.data_file.local_path, new TimeSpan(0, 0, 2));
            }
            else
            {
                // An unsynchronized download shows the picture box's error image.
                pictureBoxScreenshots.Image = pictureBoxScreenshots.ErrorImage;
            }

            useWaitCursor(false);
            // Setting 100 ends the download state checked by the snapshot mouse-down handler.
            toolStripProgressBarDownload.Value = 100;
            this.listViewSnapshots.Enabled = true;
            listViewSnapshots.Focus();            
        }

        public void OnImageDownloadComplete(object sender, FileOpCompleteEventArgs event_args)
        {
            GuiUtils.CallMethodThatUpdatesControlUI(pictureBoxScreenshots, this.GUI_OnImageDownloadedShow, event_args);
        }

        private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (e.Column != 0)
            {
                return;
            }

            int i;

            // Only the first column's header acts as a toggle: "+" checks every item and switches
            // to "-", any other text unchecks every item and switches to "+". The ItemChecked
            // handler is detached from listViewMeasurement only, for the length of the loop.
            if (string.Compare(((ListView)sender).Columns[0].Text, "+") == 0)
            {
                listViewMeasurement.ItemChecked -= listViewMeasurement_ItemChecked;

                for (i = 0; i < ((ListView)sender).Items.Count; i++)
                {
                    ((ListView)sender).Items[i].Checked = true;
                }

                listViewMeasurement.ItemChecked += listViewMeasurement_ItemChecked;

                ((ListView)sender).Columns[0].Text = "-";
            }
            else
            {

                listViewMeasurement.ItemChecked -= listViewMeasurement_ItemChecked;
                for (i = 0; i < ((ListView)sender).Items.Count; i++)
                {
                    ((ListView)sender).Items[i].Checked = false;
                }
                listViewMeasurement.ItemChecked += listViewMeasurement_ItemChecked;

                ((ListView)sender).Columns[0].Text = "+";
            }  
        }
    }
}
