/*
 * Sends the measurement shown in the form to a remote control center as an HTTP form POST, fills
 * the address fields by reverse geocoding, and exports checked measurements and their snapshots to
 * Excel files or a folder. Snapshot downloads run as a queue: the click handlers fill
 * _snapshotsToDownload, downloadSnapshotsPending fetches the head entry, and its completion
 * handler removes that entry and calls back until the list is empty. _currentAction then decides
 * whether the finished files are copied to the chosen folder or the measurement export starts.
 * downloadMeasurementPending requests samples for the first queued measurement and returns, and
 * writes the workbook only once _measurementToDownload is empty. The chart and grid handlers keep
 * the chart's X cursor and the selected sample row in step, using a sample index, a date or a dose
 * time as the X value depending on the selected measurement's data type and sampling mode.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Net;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Collections.Generic;
using System.Globalization;
using SpreadsheetLight;
using System.IO;
using GuiControls;
using Smp;
using System.Threading;
using FileSystem;
using GeoLoc;
using Smp2Controls;
using System.Runtime.InteropServices.ComTypes;
using ProbeSpecs;
using Utils;



namespace SMP2_reader
{
    public partial class Smp2Reader : Form
    {

        /// <summary>
        /// Validates the form and picks the request layout by the control center's protocol
        /// version. It then builds an x-www-form-urlencoded body from the form, taking value, date
        /// and GPS from the controls' Tag objects rather than their text. The body is written to
        /// the request stream, and the request goes to backgroundWorkerHTTPrequest, whose DoWork
        /// reads and reports the reply.
        /// </summary>
        private void buttonCCSendControlCenter_Click(object sender, EventArgs e)
        {
            // Carries the request and its stream to the background worker, which looks them up by
            // the keys "request" and "dataStream".
            var obj = new Dictionary<string, object>();

            // Both protocol versions post the address and the city, so an empty field stops the
            // send before any network call.
            if (textBoxCCAddress.Text == "" || textBoxCCCity.Text == "")
            {
                // A new TopMost owner form keeps the message box in front of other windows.
                MessageBox.Show(new Form { TopMost = true }, Properties.Resources.Address_is_incomplete);
                return;
            }

            // Check if gps pos has value
            if (TextBoxGPSY.Text == "" || TextBoxGPSX.Text == "")
            {
                // Only the text is checked here; the coordinates actually posted come from the Tag
                // values, such as those gmapDrag sets.
                MessageBox.Show(new Form { TopMost = true }, Properties.Resources.GPS_position_is_missing);
                return;
            }

            // The background worker turns the wait cursor off again once the server has replied.
            useWaitCursor(true);
            // A value other than 1 or 2 leaves postData empty; an attached image is then posted
            // alone under the IMAGE key.
            int cc_version = checkControlCenterVersion();

            try
            {

                double height = 0;
                // A height that cannot be parsed is sent as 0.
                if (!Utils.StringUtils.getDoubleInvariant(TextHeight.Text, out height))
                {
                    height = 0;
                };

                if (_heightInFeet)
                {
                    height = Utils.MeassureUtils.HeightInMeterFromFeet(height);
                };


                // The target URL comes from application settings; this request object is completed
                // by GetResponse on the worker thread.
                System.Net.WebRequest request = System.Net.WebRequest.Create(Properties.Settings.Default.Control_server_path);

                request.Method = "POST";
                string postData = "";
                byte[] byteAray;
                Stream dataStream;
                // Version 1 layout: a single reading rounded to two decimals, a date written with
                // slashes and a space, fixed MesuraPuntual and Estat flags, and an empty
                // AlturaPropera.
                if (cc_version == 1)
                {
                    postData = "NumSerieSMP=" + TextBoxSerial.Text.ToString();
                    postData += "&User=" + Properties.Settings.Default.Control_server_user + "&Password=" + Properties.Settings.Default.Control_server_password;
                    // TextBoxDate.Tag must hold a DateTime, and the TextBoxField, TextBoxGPSY and
                    // TextBoxGPSX Tags must hold doubles. A missing or differently typed Tag
                    // throws during the cast, and the catch block below reports it.
                    postData += "&DataHora=" + ((DateTime)TextBoxDate.Tag).ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    // Invariant culture keeps the decimal point, e.g. 0.4567 is rounded to 0.46
                    // and sent as "0.46" in every locale.
                    postData += "&Mesura=" + Math.Round((double)TextBoxField.Tag, 2).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    postData += "&Unitats=V/m";
                    postData += "&Latitud=" + ((double)TextBoxGPSY.Tag).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    postData += "&Longitud=" + ((double)TextBoxGPSX.Tag).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    postData += "&NumSerieSonda=" + TextBoxProbe.Text.ToString();
                    // The probe type is the fifth and sixth characters of the probe text; text
                    // shorter than six characters makes Substring throw, which ends the send in
                    // the catch block.
                    postData += "&TipusSonda=" + TextBoxProbe.Text.ToString().Substring(4, 2);
                    postData += "&MesuraPuntual=1";
                    // EscapeDataString percent-encodes spaces and reserved characters such as &,
                    // so free text cannot split into extra form fields.
                    postData += "&Direccio=" + Uri.EscapeDataString(textBoxCCAddress.Text.ToString());
                    postData += "&Municipi=" + Uri.EscapeDataString(textBoxCCCity.Text.ToString());
                    // The height is formatted with two decimals in the current culture, and a
                    // decimal comma is replaced, so 1.5 is sent as "1.50" even where the culture
                    // writes "1,50".
                    postData += "&AlturaMesura=" + height.ToString("0.00").Replace(",", ".");
                    postData += "&AlturaPropera=";
                    postData += "&Estat=1";
                }
                else if (cc_version == 2)
                {
                    // The send time, not the measurement time, goes into DATE and is also the
                    // input to the CONTROL signature, so one string must feed both.
                    var date = DateTime.Now.ToString("yyyy/MM/dd,HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    postData = "SERIAL=" + TextBoxSerial.Text.ToString();
                    postData += "&FW=" + _smp.system.fw_version.ToString();
                    postData += "&PROBE=" + TextBoxProbe.Text.ToString();
                    postData += "&USER=" + Properties.Settings.Default.Control_server_user + "&PASSWORD=" + Properties.Settings.Default.Control_server_password;
                    postData += "&DATE=" + date;
                    // The trailing comma in this format joins the measurement date, time and the
                    // value appended on the next line into one comma separated DATA value.
                    postData += "&DATA=" + ((DateTime)TextBoxDate.Tag).ToString("yyyy/MM/dd,HH:mm:ss,", System.Globalization.CultureInfo.InvariantCulture);
                    postData += Math.Round((double)TextBoxField.Tag, 2).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    postData += "&UNITS=V/m";
                    postData += "&LAT=" + ((double)TextBoxGPSY.Tag).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    postData += "&LNG=" + ((double)TextBoxGPSX.Tag).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    postData += "&HEIGHT=" + height.ToString("0.00").Replace(",", ".");
                    // signature_generator receives the serial and exactly the date string already
                    // posted as DATE.
                    postData += "&CONTROL=" + signature_generator(TextBoxSerial.Text, date);
                    postData += "&DIRECTION=" + Uri.EscapeDataString(textBoxCCAddress.Text.ToString());
                    postData += "&CITY=" + Uri.EscapeDataString(textBoxCCCity.Text.ToString());
                }




                // Add picture
                if (pictureBoxControlCenter.ImageLocation != null)
                {
                    // The TimeSpan is 0 days, 0 hours, 0 minutes and 2 seconds, the time
                    // WaitAndOpenFile is given to open the picture for shared reading.
                    FileStream fs = FileUtils.WaitAndOpenFile(pictureBoxControlCenter.ImageLocation, System.IO.FileAccess.Read,
                        System.IO.FileShare.Read, new TimeSpan(0, 0, 0, 2));
                    // The buffer is sized to the stream length, and the file is read with a single
                    // Read call.
                    byte[] imageData = new byte[fs.Length];
                    fs.Read(imageData, 0, imageData.Length);
                    fs.Close();

                    // Base64 output can contain +, / and =, and a + in a form body would decode as
                    // a space, which is why the chunks below are escaped.
                    string sendImage = Convert.ToBase64String(imageData);

                    StringBuilder sb = new StringBuilder();

                    // Make sure each url-encoded chunk is limited to 32766 characters.

                    // .NET's UrlEncode function converts space to + instead of %20
                    // Must be a + in the form post data but %20 in the query string
                    // to decode correctly.  Do not use HttpUtility.UrlEncode() or
                    // HttpServerUtility.UrlEncode() http://msdn.microsoft.com/en-us/library/yk2db398.aspx
                    // If necessary you can use Uri.EscapeUriString, once again the issue is spaces being
                    // incorrectly encoded.
                    //
                    // Uri.EscapeUriString escapes the string as if it were a full URI which it can't be (but a Querystring value yes)
                    // EscapeDataString actually works with an arbitrary string however so there's no dependency
                    // on HttpUtility which doesn't work quite right for this purpose.

                    for (int a = 0; a < sendImage.Length; a += 32766)
                    {
                        // Each chunk holds at most 32766 characters. For example, a
                        // 70000-character string is escaped as 32766, 32766 and 4468 characters,
                        // and the escaped pieces are joined in order.
                        sb.Append(Uri.EscapeDataString(sendImage.Substring(a, Math.Min(32766, sendImage.Length - a))));
                    }

                    // The image key follows the version's naming; any version other than 1 uses
                    // IMAGE.
                    if (cc_version == 1)
                    {
                        postData += "&Imatge=" + sb.ToString();
                    }
                    else
                    {
                        postData += "&IMAGE=" + sb.ToString();
                    }
                }

                // The body is sent as UTF-8; the address, city and image parts are percent-encoded.
                byteAray = System.Text.Encoding.UTF8.GetBytes(postData);

                // ContentLength is the UTF-8 byte count and is set before GetRequestStream opens
                // the body.
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = byteAray.Length;
                // Opening and writing the request stream happen on the UI thread; only GetResponse
                // and reading the reply run in the worker.
                dataStream = request.GetRequestStream();

                dataStream.Write(byteAray, 0, byteAray.Length);
                dataStream.Close();

                obj.Add("request", request);
                obj.Add("dataStream", dataStream);
                // RunWorkerAsync throws if the worker is still busy with a previous send, and that
                // exception lands in the catch below.
                backgroundWorkerHTTPrequest.RunWorkerAsync(obj);

            }
            catch (Exception ex)
            {
                // Failures before the worker starts end up here, and the exception text is shown
                // after the fixed prefix.
                Utils.ExceptionUtils.ReportProblem(ex);
                MessageBox.Show(new Form { TopMost = true }, "Unknow error. " + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Parses a coordinate string of the form "(lat, lng)" and stores it on the selected
        /// measurement or in the control center GPS boxes. For "(41.5, 2.1)" the parentheses are
        /// removed and ", " becomes a carriage return. Split() with no separators then splits on
        /// whitespace, giving "41.5" and "2.1", which are parsed with invariant culture.
        /// </summary>
        public void gmapDrag(string location)
        {
            location = location.Replace("(", "");
            location = location.Replace(")", "");

            location = location.Replace(", ", "\r");
            string[] coords = location.Split();

            double lat, lng;
            // double.Parse throws on malformed text, and nothing in this method catches it.
            lat = double.Parse(coords[0], System.Globalization.CultureInfo.InvariantCulture);
            lng = double.Parse(coords[1], System.Globalization.CultureInfo.InvariantCulture);

            // Tab index 0 edits the selected measurement in place. Other tabs set the control
            // center fields, whose Tags are what the send and address-search handlers read.
            if (tabControlMain.SelectedIndex == 0)
            {
                // Without a selected measurement the dragged position is ignored.
                if (_ItemMeasureSelected == null) return;

                ((infoListViewMeasurement)_ItemMeasureSelected.Tag).latitude = lat;
                ((infoListViewMeasurement)_ItemMeasureSelected.Tag).longitude = lng;
                // The format string is "gla" or "glo" plus the configured GPS format, and
                // GPSFormatProvider interprets it.
                textBoxValuesHeaderLatitude.Text = string.Format(new GPSFormatProvider(), "{0:gla" + Properties.Settings.Default.GPS_format + "}", lat);
                textBoxValuesHeaderLongitude.Text = string.Format(new GPSFormatProvider(), "{0:glo" + Properties.Settings.Default.GPS_format + "}", lng);
            }
            else
            {
                TextBoxGPSX.Text = string.Format(new GPSFormatProvider(), "{0:glo" + Properties.Settings.Default.GPS_format + "}", lng);
                // Tag keeps the raw double while Text shows the formatted string.
                TextBoxGPSX.Tag = lng;
                TextBoxGPSY.Text = string.Format(new GPSFormatProvider(), "{0:gla" + Properties.Settings.Default.GPS_format + "}", lat);
                TextBoxGPSY.Tag = lat;
            }
        }

        /// <summary>
        /// A lookup only starts when both GPS boxes have text. The coordinates are passed as
        /// TextBoxGPSX.Tag and then TextBoxGPSY.Tag, which gmapDrag fills with longitude and
        /// latitude.
        /// </summary>
        private void buttonCCSearchAddress_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(TextBoxGPSX.Text) && !string.IsNullOrEmpty(TextBoxGPSY.Text))
            {
                var geocoder = new ReverseGeocoder("YOUR_GOOGLE_API_KEY", (double)TextBoxGPSX.Tag, (double)TextBoxGPSY.Tag);

                // geocoder_OnFinished unsubscribes itself when called, so a finished lookup keeps
                // no handler attached.
                geocoder.OnFinished += geocoder_OnFinished;
                geocoder.Run();
            }
        }

        /// <summary>
        /// Builds "route, street_number", adding the comma part only when the number is not
        /// String.Empty, and takes the locality as the city. If no response was ready or no address
        /// was found, both boxes are set to empty strings.
        /// </summary>
        private void geocoder_OnFinished(ReverseGeocoder geocoder)
        {
            string addr_s = string.Empty, city_s = string.Empty;
            geocoder.OnFinished -= geocoder_OnFinished;
            if (geocoder.response_ready)
            {
                if (geocoder.address_found)
                {
                    StringBuilder addr = new StringBuilder();
                    addr.Append(geocoder.address.route);
                    if (geocoder.address.street_number != String.Empty)
                    {
                        addr.Append(", ");
                        addr.Append(geocoder.address.street_number);
                    }
                    addr_s = addr.ToString();
                    city_s = geocoder.address.locality;
                }
            }
            Utils.GuiUtils.SetText(textBoxCCAddress, addr_s);
            Utils.GuiUtils.SetText(textBoxCCCity, city_s);

        }

        /// <summary>
        /// Runs on the worker thread. It unpacks the request, waits on GetResponse and reads the
        /// whole reply as text. The message shown depends on an exact match with "OK" or "DEVICE
        /// NOT EXIST"; any other reply is shown verbatim.
        /// </summary>
        private void backgroundWorkerHTTPrequest_DoWork(object sender, DoWorkEventArgs e)
        {
            var obj1 = (Dictionary<string, object>)e.Argument;

            object outObj = null;
            obj1.TryGetValue("request", out outObj);
            var request = (WebRequest)outObj;
            obj1.TryGetValue("dataStream", out outObj);
            var dataStream = (Stream)outObj;

            //Send measurement to server               
            WebResponse response = request.GetResponse();
            // The status and the body are also written to the console.
            Console.WriteLine(((HttpWebResponse)response).StatusDescription);
            Stream dataStreamResponse = response.GetResponseStream();

            StreamReader reader = new StreamReader(dataStreamResponse);
            string responseFromServer = reader.ReadToEnd();
            Console.WriteLine(responseFromServer);

            // Restores the cursor set by the click handler before any message box appears.
            useWaitCursor(false);

            if (responseFromServer == "OK")
            {
                MessageBox.Show(new Form { TopMost = true }, Properties.Resources.Measurement_sent_control_center_correctly);
                // Hiding the control center tab is routed through tabControlMain because this code
                // runs on the worker thread.
                GuiUtils.CallMethodThatUpdatesControlUI(tabControlMain, GUI_HideTabPageControlCenter);

            }
            else if (responseFromServer == "DEVICE NOT EXIST")
            {
                MessageBox.Show(new Form { TopMost = true }, Properties.Resources.The_serial_number_of_this_device_does_not_exist_in_the_control_center_dot_Please_add_it_first_and_try_again_dot);
            }
            else
            {
                MessageBox.Show(responseFromServer);
            }


            // The reader, the response stream and the response are closed in that order, and only
            // after the message box has been dismissed.
            reader.Close();
            dataStreamResponse.Close();
            response.Close();
        }

        /// <summary>
        /// Returns the number of checked items. If none are checked, the first selected item is
        /// checked and counted as 1, so later loops that test Checked include it; with nothing
        /// checked or selected the result is 0. E.g. with no checks and two selected rows, only
        /// SelectedItems[0] becomes checked and the result is 1.
        /// </summary>
        private int countItemsInListViewSelected(ListView sender)
        {
            int numItemSelected = 0;
            foreach (ListViewItem item in sender.Items)
            {
                if (item.Checked)
                {
                    numItemSelected++;
                }
            }

            if (numItemSelected > 0)
            {
                return numItemSelected;
            }

            if (sender.SelectedItems.Count < 1)
            {
                return 0;
            }

            sender.SelectedItems[0].Checked = true;
            return 1;
        }

        /// <summary>
        /// Blocks the caller in 20 ms steps until the download progress bar reaches 100, holding
        /// back new requests while a transfer still reports progress.
        /// </summary>
        private void waitDownloadProgress()
        {
            while (toolStripProgressBarDownload.ProgressBar.Value < 100)
            {
                Utils.Waiter.BlockingWait(20);
            }
        }

        /// <summary>
        /// Uses one combined workbook when more than one item is chosen and ExportInOneExcel is
        /// set, and otherwise one file per measurement in a chosen folder. It queues measurements
        /// not yet fully downloaded and, if enabled, their uncached snapshots. It then starts the
        /// snapshot queue, which continues into the export, or the measurement queue directly.
        /// </summary>
        private void buttonExportMeasurement_Click(object sender, EventArgs e)
        {
            int numSelected = countItemsInListViewSelected(listViewMeasurement);
            if (numSelected <= 0)
            {
                return;
            }
            var result = DialogResult.None;
            if (numSelected > 1 && Properties.Settings.Default.ExportInOneExcel)
            {

                _allMeasurementInOneFile = true;
                // Only the single-workbook mode uses the save dialog, and its filter limits the
                // choice to .xlsx files.
                saveFileDialog.Filter = "Excel files (.xlsx)|*.xlsx";
                result = saveFileDialog.ShowDialog();
            }
            else
            {
                _allMeasurementInOneFile = false;
                result = folderBrowserDialog.ShowDialog();
            }
            if (result == DialogResult.OK)
            {
                useWaitCursor(true);
                // Waits for any running transfer before the queues are rebuilt.
                waitDownloadProgress();

                _exportPath = folderBrowserDialog.SelectedPath;
                _measurementToDownload = new List<ListViewItem>();

                clearSnapshotListToDownload();
                if (_allMeasurementInOneFile)
                {
                    _exportFileName = saveFileDialog.FileName;
                    // In single-workbook mode the export path is the folder that contains the
                    // chosen file.
                    _exportPath = Path.GetDirectoryName(saveFileDialog.FileName);
                }
                else
                {
                    _exportPath = folderBrowserDialog.SelectedPath;
                }

                foreach (ListViewItem item in listViewMeasurement.Items)
                {
                    if (item.Checked)
                    {
                        // Only partially downloaded measurements are queued; complete ones are
                        // exported later straight from _SamplesTable.
                        if (!this.measurementIsCompletelyDownloaded(item.Index))
                        {
                            _measurementToDownload.Add(item);
                        }

                        if (Properties.Settings.Default.exportSnapshotsInExcel)
                        {
                            // Queries this measurement's snapshot list, waiting up to 5000 ms, and
                            // queues the files that are missing locally.
                            addSnapshotListToDownloadBlocking(item);
                        }
                    }
                }



                if (Properties.Settings.Default.exportSnapshotsInExcel)
                {
                    // exportScreenshots makes the emptied snapshot queue call
                    // downloadMeasurementPending, so the images are on disk before the workbook is
                    // written.
                    _currentAction = actions.exportScreenshots;
                    downloadSnapshotsPending();
                    return;
                }

                // Without snapshots, the measurement queue starts through the UI thread of
                // listViewMeasurement.
                GuiUtils.CallMethodThatUpdatesControlUI(listViewMeasurement, downloadMeasurementPending);
            }
        }

        /// <summary>
        /// Gives both the pending and the finished snapshot lists new empty instances, so a new run
        /// starts with both lists empty.
        /// </summary>
        private void clearSnapshotListToDownload()
        {
            _snapshotsToDownload = new List<string>();
            _snapshotsToDownload.Clear();
            _snapshotsDownloaded = new List<string>();
            _snapshotsDownloaded.Clear();
        }

        /// <summary>
        /// A null table or a table without a file_name column queues nothing. Each file_name is
        /// mapped to its cache path by Screenshot.getLocalPath, and only names whose local file is
        /// absent are queued, so cached images are not fetched again.
        /// </summary>
        private void addSnapshotListToDownloadBlocking(ListViewItem item)
        {
            var mySnapshotsTable = _smp.user_data.GetSnapshotsByMeasIdBlocking(infoListViewMeasurement.getMeasId(item), 5000);
            if (mySnapshotsTable != null)
            {
                if (mySnapshotsTable.Rows.Count >= 1)
                {
                    foreach (DataRow row in mySnapshotsTable.Rows)
                    {
                        if (row.Table.Columns.Contains("file_name"))
                        {
                            string remote_path = row["file_name"].ToString();

                            string local_path = Screenshot.getLocalPath(remote_path);
                            if (!File.Exists(local_path))
                            {
                                _snapshotsToDownload.Add(remote_path);
                            }
                        }
                    }
                }

            }
        }



        /// <summary>
        /// Works in two phases. While _measurementToDownload has entries, it disables the list,
        /// sets _MeasurementDownloadInProgress and requests the first item's samples, plus its last
        /// average when lastAvg is NaN, then returns with the item still in the list. Once the list
        /// is empty, it writes one workbook per checked measurement, or a single formatted workbook
        /// that is finalized and saved to _exportFileName.
        /// </summary>
        private void downloadMeasurementPending()
        {
            if (_measurementToDownload.Count > 0)
            {
                useWaitCursor(true);
                listViewMeasurement.Enabled = false;
                _MeasurementDownloadInProgress = true;

                var item = _measurementToDownload[0];
                var infoItem = (infoListViewMeasurement)item.Tag;

                if (double.IsNaN(infoItem.lastAvg))
                {
                    // NaN means the last average has not been fetched; the answer goes to
                    // OnQueryLastSampleCompleteNoGui with a 2000 ms timeout.
                    _smp.user_data.GetLastAvgSamplesbyId(infoItem.sample_last_id, new System.EventHandler<Smp.DataGotEventArgs>(OnQueryLastSampleCompleteNoGui), 2000);
                }

                var id = infoListViewMeasurement.getMeasId(item);
                // Samples are requested from "0" with a 2000 ms timeout, and the results arrive in
                // OnQuerySamplesCompleteNoGui.
                _smp.user_data.GetSamples(id, "0", new System.EventHandler<Smp.DataGotEventArgs>(OnQuerySamplesCompleteNoGui), 2000, 0);
                return;
            }

            // Created up front so that the single-workbook path has one shared instance; in folder
            // mode it is replaced for each measurement below.
            var exportToExcel = new ExportToExcel(_exportPath, textBoxFactoryDevSerial.Text, textBoxFactoryFirmVersion.Text, textBoxFactoryModel.Text, _longDateTimeFormat, _longDateTimeFormatWithMillisecond, _heightInFeet);
            if (_allMeasurementInOneFile)
            {
                // The shared workbook gets its formatting before any measurement is added.
                exportToExcel.initializeDocumentWithFormat();
            }
            foreach (ListViewItem item in listViewMeasurement.Items)
            {
                if (item.Checked)
                {
                    if (this.measurementIsCompletelyDownloaded(item.Index))
                    {
                        DataTable screenshotTable = null;
                        if (Properties.Settings.Default.exportSnapshotsInExcel)
                        {
                            var id = ((infoListViewMeasurement)item.Tag).id;
                            // Snapshot rows are fetched again here, blocking up to 2000 ms;
                            // screenshotTable stays null when snapshots are not exported.
                            screenshotTable = _smp.user_data.GetSnapshotsByMeasIdBlocking(id, 2000);
                        }
                        if (_allMeasurementInOneFile)
                        {
                            // _SamplesTable is indexed by the list item's index, the same index
                            // that measurementIsCompletelyDownloaded checks.
                            exportToExcel.exportAddMeasurementToExport(item, _SamplesTable[item.Index], screenshotTable);
                        }
                        else
                        {
                            exportToExcel = new ExportToExcel(_exportPath, textBoxFactoryDevSerial.Text, textBoxFactoryFirmVersion.Text, textBoxFactoryModel.Text, _longDateTimeFormat, _longDateTimeFormatWithMillisecond, _heightInFeet);
                            exportToExcel.exportMeasurement(item, _SamplesTable[item.Index], screenshotTable);
                        }
                    }
                    else
                    {
                        // A measurement with zero samples is reported as empty and skipped; the
                        // message shows its list index.
                        if (((infoListViewMeasurement)listViewMeasurement.Items[item.Index].Tag).samples == 0)
                        {
                            MessageBox.Show(new Form { TopMost = true },
                                            string.Format(Properties.Resources.Measurement_number_x_is_empty, item.Index)
                                            , Properties.Resources.Error);
                        }
                        else
                        {
                            // A disconnected device aborts the whole export: the list is
                            // re-enabled, and measurements already added to a shared workbook are
                            // not saved.
                            if (!_smp.comms.is_connected)
                            {
                                MessageBox.Show(new Form { TopMost = true },
                                            Properties.Resources.please_connect_unit_to_download_samples);

                                listViewMeasurement.Enabled = true;
                                useWaitCursor(false);
                                return;

                            }

                            // While connected, an incomplete measurement is reported and skipped,
                            // and the loop continues with the rest.
                            MessageBox.Show(new Form { TopMost = true },
                                            string.Format(Properties.Resources.Measurement_number_x_has_not_been_downloaded_completely, item.Index)
                                            , Properties.Resources.Error);
                        }
                    }
                }
            }
            // Finalize, save and the chart setting run in this order; the last call is given the
            // saved file's name rather than the in-memory workbook.
            if (_allMeasurementInOneFile)
            {
                exportToExcel.exportFinalize();
                exportToExcel.exportSaveFile(_exportFileName);
                exportToExcel.ExcelSetChartsToPaintEmptyCellsAsGaps(_exportFileName);
            }
            useWaitCursor(false);
            // Export_done is shown even when some measurements were skipped with an error message.
            MessageBox.Show(new Form { TopMost = true }, Properties.Resources.Export_done);
            listViewMeasurement.Enabled = true;
        }

        /// <summary>
        /// Copies checked snapshots that are already cached to the chosen folder as .png files,
        /// queues the rest and starts the snapshot queue under saveSnapshots. With nothing checked
        /// or selected, it shows a prompt instead.
        /// </summary>
        private void buttonSaveSnapshots_Click(object sender, EventArgs e)
        {

            int numItemSelected = countItemsInListViewSelected(listViewSnapshots);
            if (numItemSelected > 0)
            {
                var result = folderBrowserDialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    clearSnapshotListToDownload();
                    waitDownloadProgress();
                    useWaitCursor(true);
                    foreach (ListViewItem item in listViewSnapshots.Items)
                    {
                        if (item.Checked)
                        {
                            // The file_name column is found by its key, so the column order of
                            // listViewSnapshots does not matter.
                            string file_name = item.SubItems[listViewSnapshots.Columns.IndexOfKey("file_name")].Text;
                            // The copy keeps the remote name with its extension replaced, e.g.
                            // "snap01.bmp" is saved as "snap01.png".
                            string dest = Path.Combine(folderBrowserDialog.SelectedPath, Path.GetFileNameWithoutExtension(file_name) + ".png");

                            string pathImg = Screenshot.getLocalPath(file_name);
                            if (File.Exists(pathImg))
                            {
                                // An existing file at the destination is overwritten.
                                File.Copy(pathImg, dest, true);
                            }
                            else
                            {
                                _snapshotsToDownload.Add(file_name);
                            }
                        }
                    }

                    _currentAction = actions.saveSnapshots;
                    downloadSnapshotsPending();
                    return;
                }

            }
            else
            {
                useWaitCursor(false);
                MessageBox.Show(new Form { TopMost = true }, Properties.Resources.Please_select_at_least_one_picture);
            }
        }

        /// <summary>
        /// Copies every file recorded by OnPendingSnapshotsDownloadComplete into the folder last
        /// chosen in folderBrowserDialog, keeping each file name and overwriting existing copies.
        /// </summary>
        private void copyDownloadedSnapshots()
        {

            foreach (string file in _snapshotsDownloaded)
            {
                string source = file;
                string dest = Path.Combine(folderBrowserDialog.SelectedPath, Path.GetFileName(file));
                File.Copy(source, dest, true);
            }
        }

        private void downloadSnapshotsPending()
        {

            // A non-empty queue fetches only its head entry; the completion handler removes it and
            // calls back here for the next.
            if (_snapshotsToDownload.Count > 0)
            {
                useWaitCursor(true);
                string file_path = _snapshotsToDownload[0];

                // Progress goes to file_transfer_progress, and completion goes to
                // OnPendingSnapshotsDownloadComplete.
                _smp.disk.GetFile(file_path, new Smp.Disk.FileOpComplete(OnPendingSnapshotsDownloadComplete), file_transfer_progress);
                return;
            }

            switch (_currentAction)
            {
                case actions.saveSnapshots:
                    copyDownloadedSnapshots();
                    MessageBox.Show(new Form { TopMost = true }, Properties.Resources.Screenshots_saved_succesfully);
                    break;
                case actions.exportScreenshots:
                    // For an export, the measurement queue starts only after every queued snapshot
                    // has been fetched.
                    GuiUtils.CallMethodThatUpdatesControlUI(listViewMeasurement, downloadMeasurementPending);
                    break;
            }

            useWaitCursor(false);
        }

        /// <summary>
        /// Records the path that formatImage returns for the downloaded data, removes the head of
        /// the queue and fetches the next entry. Remove deletes the first occurrence of that value,
        /// which is index 0.
        /// </summary>
        private void OnPendingSnapshotsDownloadComplete(object sender, Smp.FileOpCompleteEventArgs event_args)
        {
            _snapshotsDownloaded.Add(formatImage(event_args.data_file));

            _snapshotsToDownload.Remove(_snapshotsToDownload[0]);
            downloadSnapshotsPending();
        }

        private void buttonCancelDownload_Click(object sender, EventArgs e)
        {
            // Only sets _cancelGetSample after OK is confirmed; nothing is stopped in this
            // handler.
            if (MessageBox.Show(Properties.Resources.Cancel_downloading_mark, Properties.Resources.Cancel, MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                _cancelGetSample = true;
            }
        }

        private void buttonRemovePicture_Click(object sender, EventArgs e)
        {
            GUI_cleanPictureboxControlCenter();
        }

        /// <summary>
        /// Restores the default product image and clears ImageLocation, the value the send handler
        /// tests to decide whether a picture is attached.
        /// </summary>
        private void GUI_cleanPictureboxControlCenter()
        {
            pictureBoxControlCenter.Image = Properties.Resources.SMP2_frontal_Sin_Sonda_mesures_para_software;
            pictureBoxControlCenter.ImageLocation = null;
            GuiUtils.DisableControl(buttonRemovePicture);
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutBox aboutBox = new AboutBox();
            aboutBox.ShowDialog(this);
        }

        private void reloadMeasurementsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            reloadMeasurementsNonBlocking();
        }

        /// <summary>
        /// Runs the reload on a new thread, so the blocking waitDownloadProgress inside it does not
        /// stall the UI thread.
        /// </summary>
        private void reloadMeasurementsNonBlocking()
        {
            Thread reloadThread = new Thread(() => { ReloadMeasurementsBlocking(); });
            reloadThread.Start();
        }

        private void ReloadMeasurementsBlocking()
        {
            // TryEnter makes a reload started while another holds the lock return at once. The
            // lock is released once GetMeasures has been issued, not when OnTableMeasuresComplete
            // runs.
            if (Monitor.TryEnter(this._loading_measurements_lock))
            {
                try
                {
                    GuiUtils.CallMethodThatUpdatesControlUI(listViewMeasurement, GUI_ListViewMeasurementLoading);
                    GuiUtils.DisableControl(reloadMeasurementsToolStripMenuItem);

                    _indexItemListViewMeasurementToGetSamplesInformation = -2;

                    waitDownloadProgress();
                    _smp.user_data.GetMeasures(new System.EventHandler<Smp.BackGroundDataGotEventArgs>(OnTableMeasuresComplete), new ProgressChangedEventHandler(OnProgressGetMeasure), 5000);
                }
                catch (Exception ex)
                {
                    Utils.ExceptionUtils.ReportProblem(ex);
                }
                finally
                {
                    Monitor.Exit(this._loading_measurements_lock);
                }
            }
        }

        private void reloadSnapshotsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Sets _screenShotsToBeUpdated before ReloadSnapshots runs.
            _screenShotsToBeUpdated = true;
            ReloadSnapshots();
        }

        private void drawCursorbyValue(DateTime time)
        {
            // DateTime positions are converted to OLE Automation dates, the numeric form the chart
            // uses for date values.
            chart1.ChartAreas[0].CursorX.SetCursorPosition(time.ToOADate());
        }
        /// <summary>
        /// The int overload sets CursorX.Position directly through drawCursorbyPosition, while the
        /// DateTime and double overloads call SetCursorPosition.
        /// </summary>
        private void drawCursorbyValue(int position)
        {
            double p = (double)position;
            drawCursorbyPosition(p);
        }
        private void drawCursorbyValue(double position)
        {
            chart1.ChartAreas[0].CursorX.SetCursorPosition(position);
        }

        private void drawCursorbyPosition(double position)
        {
            chart1.ChartAreas[0].CursorX.Position = position;
        }

        /// <summary>
        /// A click, where the mouse is released at the same point it was pressed, moves the cursor
        /// to the nearest sample and selects its grid row. A drag instead restores the cursor
        /// position saved in chart1_MouseDown. Afterwards the reset-zoom button is visible only
        /// while either axis is zoomed.
        /// </summary>
        private void chart1_MouseUp(object sender, MouseEventArgs e)
        {
            chart1.Focus();

            if (GridViewSamples.RowCount == 0) return;

            if (e.Location == _chartPointMouseDown)
            {
                System.Drawing.Point position = e.Location;

                // Timer Interval
                var result = chart1.HitTest(e.X, e.Y);
                // Only clicks on a data point, the plotting area or an axis gridline are handled.
                if (result.ChartElementType == System.Windows.Forms.DataVisualization.Charting.ChartElementType.DataPoint ||
                    result.ChartElementType == System.Windows.Forms.DataVisualization.Charting.ChartElementType.PlottingArea ||
                    (result.ChartElementType == System.Windows.Forms.DataVisualization.Charting.ChartElementType.Gridlines && result.Axis != null))
                {
                    useWaitCursor(true);

                    // Clicks at an X value below 0 are ignored.
                    if (chart1.ChartAreas[0].AxisX.PixelPositionToValue(position.X) < 0)
                    {
                        useWaitCursor(false);
                        return;
                    }

                    if (infoListViewMeasurement.getMeasDataType(_ItemMeasureSelected) != ProbeSpecs.Probes.DataType.DOSE)
                    {
                        if (infoListViewMeasurement.getMeasSamplingMode(_ItemMeasureSelected) == ProbeSpecs.Probes.SamplingMode.SAMPLING)
                        {
                            // In sampling mode the X axis is the sample index, so the value is
                            // rounded to the nearest integer, e.g. 12.6 selects sample 13.
                            int pos = (int)Math.Round(chart1.ChartAreas[0].AxisX.PixelPositionToValue(position.X), 0);

                            if (pos >= 0)
                            {
                                drawCursorbyValue(pos);
                                selectRowInDataGridByValue(pos);
                            }
                        }
                        else
                        {
                            double sample_interval_time = 0;
                            DateTime date = new DateTime();
                            // Otherwise X is a date. The log interval in seconds from the
                            // measurement table is passed to the search for the nearest logged
                            // time, and a result of DateTime.MinValue selects nothing.
                            if (Utils.StringUtils.getDoubleInvariant(_measurementDataTable.Rows[_ItemMeasureSelectedIndex]["log_interval_sec"], out sample_interval_time))
                            {
                                date = dataGridviewSearch(DateTime.FromOADate(chart1.ChartAreas[0].AxisX.PixelPositionToValue(position.X)), sample_interval_time);
                                if (date > DateTime.MinValue)
                                {
                                    drawCursorbyValue(date);
                                    selectRowInDataGridByValue(date);
                                }
                            }
                        }
                    }
                    else
                    {
                        // For dose data the value passed to the search is the measurement span
                        // divided by 400, e.g. a span of 2000 gives 5; a negative result selects
                        // nothing.
                        double time = dataGridviewSearch(chart1.ChartAreas[0].AxisX.PixelPositionToValue(position.X),
                                                        ((infoListViewMeasurement)listViewMeasurement.Items[_ItemMeasureSelectedIndex].Tag).span / 400);
                        if (time >= 0)
                        {
                            drawCursorbyValue(time);
                            selectRowInDataGridByValue(time);
                        }

                    }


                    useWaitCursor(false);
                }

            }
            else
            {
                drawCursorbyPosition(_chartCursorPositionMouseDown);
            }

            if (chart1.ChartAreas[0].AxisX.ScaleView.IsZoomed || chart1.ChartAreas[0].AxisY.ScaleView.IsZoomed)
                buttonResetZoom.Visible = true;
            else
                buttonResetZoom.Visible = false;
        }

        private void chart1_MouseDown(object sender, MouseEventArgs e)
        {
            // Stores the press point and cursor position that chart1_MouseUp uses to tell a click
            // from a drag.
            _chartPointMouseDown = e.Location;
            _chartCursorPositionMouseDown = chart1.ChartAreas[0].CursorX.Position;
        }

        private void buttonResetZoom_Click(object sender, EventArgs e)
        {
            // Reset Zoom
            chart1.ChartAreas[0].AxisX.ScaleView.ZoomReset();
            chart1.ChartAreas[0].AxisY.ScaleView.ZoomReset();

            // The button hides itself only when neither axis remains zoomed.
            if (chart1.ChartAreas[0].AxisX.ScaleView.IsZoomed == false && chart1.ChartAreas[0].AxisY.ScaleView.IsZoomed == false)
            {
                ((Button)sender).Visible = false;
            }

        }

        /// <summary>
        /// Mirrors a single selected grid row onto the chart cursor, and ignores events raised
        /// while a measurement download is in progress. Column 0 holds the sample index as an int
        /// in sampling mode or the time as a double for dose data; otherwise column 1 holds a
        /// DateTime. The casts require those types.
        /// </summary>
        private void GridViewSamples_SelectionChanged(object sender, EventArgs e)
        {
            if (_MeasurementDownloadInProgress)
            {
                // Consume events
                return;
            }
            useWaitCursor(true);

            var items = GridViewSamples.SelectedRows;
            // Exactly one row must be selected; none or several leave the cursor where it is.
            if (items.Count <= 1 && items.Count != 0)
            {
                if (infoListViewMeasurement.getMeasDataType(_ItemMeasureSelected) != ProbeSpecs.Probes.DataType.DOSE)
                {
                    if (infoListViewMeasurement.getMeasSamplingMode(_ItemMeasureSelected) == ProbeSpecs.Probes.SamplingMode.SAMPLING)
                    {
                        int sample = (int)items[0].Cells[0].Value;
                        drawCursorbyValue(sample);
                    }
                    else
                    {
                        DateTime time = (DateTime)items[0].Cells[1].Value;
                        drawCursorbyValue(time);
                    }
                }
                else
                {
                    double time = (double)items[0].Cells[0].Value;
                    drawCursorbyValue(time);
                }

            }

            if (_MeasurementDownloadInProgress == false || _smp.comms.is_connected == false)
                useWaitCursor(false);
        }

        /// <summary>
        /// Replaces both snapshot lists with the file_name of every returned row, without checking
        /// the local cache, and starts the download queue. Results that are not a data table are
        /// ignored.
        /// </summary>
        private void OnGetSnapshotsByIdComplete(Object sender, Smp.DataGotEventArgs event_args)
        {
            if (event_args.is_datatable)
            {
                _snapshotsToDownload.Clear();
                _snapshotsDownloaded.Clear();
                foreach (DataRow row in event_args.result_DataTable.Rows)
                {
                    _snapshotsToDownload.Add(row["file_name"].ToString());
                }
                downloadSnapshotsPending();
            }
        }
    }
}
