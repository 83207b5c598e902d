/*
 * Shows device and measurement data on the main form and reacts when the device or background
 * queries report new data. Device data-updated handlers pass refresh methods to
 * GuiUtils.CallMethodThatUpdatesControlUI with a control, or call the refresh directly.
 * Query-complete callbacks fill the measurement and snapshot lists and the GPS and last-sample
 * fields. Most methods share the selected measurement (_ItemMeasureSelected and its index), the
 * per-measurement sample tables in _SamplesTable, the running total _samplesNumber and the cursor
 * _indexItemListViewMeasurementToGetSamplesInformation. Sample counts are fetched as a chain: each
 * count callback handles one list item and then requests the next item that still lacks data.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;
using System.ComponentModel;
using System.Globalization;

using System.Data;
using System.Diagnostics;

using System.Collections.Generic;

using System.Windows.Forms.DataVisualization.Charting;
using Smp;

using Network;
using Utils;

#endregion

namespace SMP2_reader
{
    public partial class Smp2Reader : Form
    {
        /// <summary>
        /// Fills the disk text boxes with sizes formatted by FileSizeFormatProvider, then redraws
        /// the free/used pie chart from the same disk data.
        /// </summary>
        private void GUI_RefreshInfoDisk()
        {
            textBoxDiskFree.Text = string.Format(new FileSystem.FileSizeFormatProvider(), "{0:fs}", _smp.disk.free_bytes);
            textBoxDiskTotal.Text = string.Format(new FileSystem.FileSizeFormatProvider(), "{0:fs}", _smp.disk.total_bytes);
            textBoxDiskUsed.Text = string.Format(new FileSystem.FileSizeFormatProvider(), "{0:fs}", _smp.disk.used_bytes);

            // The pie uses "used" as total minus free, not used_bytes, so the two slices always
            // add up to the total shown.
            long freeBytes = _smp.disk.free_bytes;
            long usedBytes = _smp.disk.total_bytes - _smp.disk.free_bytes;
            // Chart values are cast to int, so both numbers are divided by 10 together until each
            // fits; the slice ratio is kept. Example: free 5,000,000,000 and used 3,000,000,000
            // become 500,000,000 and 300,000,000 after one pass.
            while (freeBytes > int.MaxValue || usedBytes > int.MaxValue)
            {
                freeBytes /= 10;
                usedBytes /= 10;
            }

            Dictionary<string, int> diskUse = new Dictionary<string, int>
            {
                { "Free", (int)freeBytes },
                { "Used", (int)usedBytes }
            };

            // The chart must already hold a series at index 0. Clearing its points first keeps
            // repeated refreshes from stacking slices.
            Series series = chartDiskUse.Series[0];
            series.Points.Clear();
            series.ChartType = SeriesChartType.Pie;
            foreach (string key in diskUse.Keys)
            {
                series.Points.AddXY(key, diskUse[key]);
            }
            series.IsValueShownAsLabel = false;
            series.IsXValueIndexed = true;
            series.IsVisibleInLegend = false;
            series["PieLabelStyle"] = "Disabled";
            // Colors are set by point position, so they follow the order in which the loop above
            // added the keys.
            series.Points[0].Color = Color.Green;
            series.Points[1].Color = Color.Red;
        }

        /// <summary>
        /// Removes the control-center tab and records it in _my_hidden_tabs so
        /// GUI_ShowTabPageControlCenter can bring it back, then blanks its site fields.
        /// </summary>
        private void GUI_HideTabPageControlCenter()
        {
            // Mono's TabControl keeps a removed selected last page's index and then fails to paint.
            tabControlMain.SelectedIndex = 0;
            tabControlMain.TabPages.Remove(tabPageControlCenter);
            // Only pages recorded in this list are re-added by GUI_ShowTabPageControlCenter.
            _my_hidden_tabs.Add(tabPageControlCenter);
            GUI_cleanControlCenterTabPage();
        }

        /// <summary>
        /// Clears only the direct children of the site-information group box.
        /// </summary>
        private void GUI_cleanControlCenterTabPage()
        {
            foreach (Control control in groupBoxCCSiteInformation.Controls)
            {
                // An exact type comparison, so controls of types derived from TextBox or
                // PictureBox are not matched.
                if (control.GetType() == typeof(TextBox))
                {
                    ((TextBox)control).Text = "";
                }
                if (control.GetType() == typeof(PictureBox))
                {
                    // Runs once for each PictureBox found in the group box.
                    GUI_cleanPictureboxControlCenter();
                }
            }
        }

        /// <summary>
        /// The Contains check stops the page from being added twice. A re-added page goes to the
        /// end of the tab list.
        /// </summary>
        private void GUI_ShowTabPageControlCenter()
        {
            if (_my_hidden_tabs.Contains(tabPageControlCenter))
            {
                _my_hidden_tabs.Remove(tabPageControlCenter);
                tabControlMain.TabPages.Add(tabPageControlCenter);
            }
        }

        private void chart1_MouseClick(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Selects every grid row whose second cell equals the given time and scrolls to it; when
        /// several rows match, the last one ends up at the top.
        /// </summary>
        private void selectRowInDataGridByValue(DateTime position)
        {
            GridViewSamples.ClearSelection();
            foreach (DataGridViewRow row in GridViewSamples.Rows)
            {
                // Equals on the boxed cell value needs the same type, so only DateTime cells can
                // match here.
                if (row.Cells[1].Value.Equals(position))
                {
                    row.Selected = true;
                    GridViewSamples.FirstDisplayedScrollingRowIndex = row.Index;
                }
            }
        }

        /// <summary>
        /// Same as the DateTime overload but compares the first cell. A DateTime argument picks the
        /// other overload. Because Equals is type-sensitive, a boxed int 5 does not match a cell
        /// holding the double 5.0.
        /// </summary>
        private void selectRowInDataGridByValue(object position)
        {
            GridViewSamples.ClearSelection();
            foreach (DataGridViewRow row in GridViewSamples.Rows)
            {
                if (row.Cells[0].Value.Equals(position))
                {
                    row.Selected = true;
                    GridViewSamples.FirstDisplayedScrollingRowIndex = row.Index;
                }
            }
        }

        /// <summary>
        /// Finds the sample time for a chart time by scanning the selected measurement's sample
        /// table in row order. It returns the first row whose time plus half the interval is later
        /// than the target. Example: interval 60, rows 10:00:00 and 10:01:00, target 10:00:45; the
        /// first row gives 10:00:30, which is not later, and the second gives 10:01:30, so 10:01:00
        /// is returned.
        /// </summary>
        private DateTime dataGridviewSearch(DateTime time, double interval)
        {
            try
            {
                foreach (DataRow row in _SamplesTable[_ItemMeasureSelectedIndex].Rows)
                {
                    DateTime rowTime = (DateTime)row[1];
                    if (rowTime.AddSeconds(interval / 2) > time)
                    {
                        DebugUtils.Trace(row[0].ToString());
                        return rowTime;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.Trace(ex.ToString());
            }
            // DateTime.MinValue means that no row matched or that the scan threw, for example on a
            // bad cast or an invalid selected index.
            return DateTime.MinValue;
        }

        /// <summary>
        /// Position-based version of the search above, using the first column as a double. Example:
        /// interval 1, rows 0, 1 and 2, position 1.3; 0+0.5 is not greater than 1.3, but 1+0.5 is,
        /// so 1 is returned. It returns -1 when nothing matches or on error.
        /// </summary>
        private double dataGridviewSearch(double position, double interval)
        {
            try
            {
                double rowPosition;
                foreach (DataRow row in _SamplesTable[_ItemMeasureSelectedIndex].Rows)
                {
                    rowPosition = (double)row[0];
                    if (rowPosition + interval / 2 > position)
                    {
                        DebugUtils.Trace(row[0].ToString());
                        return rowPosition;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.Trace(ex.ToString());
            }
            return -1;
        }

        /// <summary>
        /// Shows a tooltip for the data point under the cursor. The text depends on the
        /// measurement's data type and sampling mode.
        /// </summary>
        private void chart1_MouseMove(object sender, MouseEventArgs e)
        {
            Point location = e.Location;
            // _prevPosition is null before the first move, so the first event is always handled.
            // Repeated events at the same pixel are ignored.
            if (_prevPosition.HasValue && location == _prevPosition.Value)
            {
                return;
            }

            // Clearing the tooltip before the hit test hides it as soon as the cursor leaves a
            // point.
            _tooltip.RemoveAll();
            _prevPosition = location;

            HitTestResult[] results = chart1.HitTest(location.X, location.Y, false, ChartElementType.DataPoint);
            foreach (HitTestResult result in results)
            {
                if (result.ChartElementType != ChartElementType.DataPoint)
                {
                    continue;
                }

                DataPoint point = result.Object as DataPoint;
                if (point == null)
                {
                    continue;
                }

                double pointX = result.ChartArea.AxisX.ValueToPixelPosition(point.XValue);
                double pointY = result.ChartArea.AxisY.ValueToPixelPosition(point.YValues[0]);
                // A point counts as hovered only within 3 pixels of its plotted position on both
                // axes.
                if (Math.Abs(location.X - pointX) < 3 && Math.Abs(location.Y - pointY) < 3)
                {
                    if (infoListViewMeasurement.getMeasDataType(_ItemMeasureSelected) != ProbeSpecs.Probes.DataType.Spectrum)
                    {
                        if (infoListViewMeasurement.getMeasSamplingMode(_ItemMeasureSelected) == ProbeSpecs.Probes.SamplingMode.Points)
                        {
                            _tooltip.Show(Properties.Resources.Point_colon + " " + point.XValue.ToString() + ", " + Properties.Resources.Value_colon + " " + point.YValues[0].ToString(), chart1, location.X + 5, location.Y - 15);
                        }
                        else
                        {
                            // In the non-points, non-spectrum mode, the X value is read as an OLE
                            // Automation date.
                            _tooltip.Show(Properties.Resources.Date_colon + " " + DateTime.FromOADate(point.XValue).ToString() + ", " + Properties.Resources.Value_colon + " " + point.YValues[0].ToString(), chart1, location.X + 5, location.Y - 15);
                        }
                    }
                    else
                    {
                        // Spectrum data shows X as a frequency through FrequencyFormatProvider.
                        _tooltip.Show(Properties.Resources.Freq_colon + " " + string.Format(new FrequencyFormatProvider(), "{0:f}", point.XValue) + ", " + Properties.Resources.Value_colon + " " + point.YValues[0].ToString(), chart1, location.X + 5, location.Y - 15);
                    }
                }
            }
        }

        /// <summary>
        /// An expansion update also refreshes licenses, since both views are redrawn here.
        /// </summary>
        private void expansion_OnDataUpdated(object sender)
        {
            refreshInfoExpansion();
            refreshInfoLicenses();
        }

        private void system_OnDataUpdated(object sender)
        {
            refreshInfoSystem();
        }

        private void licenses_OnDataUpdated(object sender)
        {
            refreshInfoLicenses();
        }

        private void config_OnDataUpdated(object sender)
        {
            refreshInfoConfig();
        }

        private void UpdateMainBatteryIndicator()
        {
            batteryIndicatorUpdate(indicatorBattery);
        }

        private void UpdateLiveBatteryIndicator()
        {
            batteryIndicatorUpdate(indicatorBatteryLive);
        }

        /// <summary>
        /// Both battery indicators, on the main tab and the live tab, are refreshed from the same
        /// device event.
        /// </summary>
        private void battery_OnDataUpdated(object sender)
        {
            GuiUtils.CallMethodThatUpdatesControlUI(tabControlMain, new Action(UpdateMainBatteryIndicator));
            GuiUtils.CallMethodThatUpdatesControlUI(tabControlMain, new Action(UpdateLiveBatteryIndicator));
        }

        private void disk_OnDataUpdated(object sender)
        {
            GuiUtils.CallMethodThatUpdatesControlUI(tabControlMain, new Action(GUI_RefreshInfoDisk));
        }

        private void database_OnDataUpdated(object sender)
        {
            GuiUtils.CallMethodThatUpdatesControlUI(tabControlMain, new Action(GUI_RefreshInfoSamples));
        }

        /// <summary>
        /// Deletes every checked measurement after the user confirms, removing its sample table,
        /// its device record and its list item.
        /// </summary>
        private void buttonEraseMeasurment_Click(object sender, EventArgs e)
        {
            bool erased = false;
            string message = Properties.Resources.confirm_erase_measurement;
            string caption = Properties.Resources.confirm_action_title;
            if (MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            foreach (ListViewItem item in listViewMeasurement.Items)
            {
                if (!item.Checked)
                {
                    continue;
                }

                // Removing the sample table at the item's index, and then the item itself, keeps
                // _SamplesTable aligned with the list rows that follow.
                _SamplesTable.RemoveAt(item.Index);
                // Firmware at or above FEATURE_DELETE_DATA_BY_ID deletes by id through a blocking
                // command with a 30000 timeout. Older firmware uses user_data.deleteMeasurement
                // with a 2000 timeout and no callback.
                if (_smp.system.fw_version >= Smp2Specs.FEATURE_DELETE_DATA_BY_ID)
                {
                    long measId = infoListViewMeasurement.getMeasId(item);
                    if (new DeviceOperation(new Smp2Commands.CommandDeleteMeasure(measId, 30000), _smp.comms).RunBlocking().is_success)
                    {
                        DebugUtils.Trace("Deleted measurement " + measId.ToString());
                    }
                    else
                    {
                        DebugUtils.Trace("ERROR - Failed to delete measurement " + measId.ToString());
                    }
                }
                else
                {
                    _smp.user_data.deleteMeasurement(infoListViewMeasurement.getMeasId(item), null, 2000);
                }
                // The result of the device call is only traced. The list item is removed and
                // counted as erased either way.
                erased = true;
                item.Remove();
                // Moves the sample-count cursor back one place for each removed row, so it keeps
                // pointing at the same item.
                _indexItemListViewMeasurementToGetSamplesInformation--;
            }

            if (erased)
            {
                // A throwaway TopMost form is used as the owner so the message box appears above
                // other windows.
                MessageBox.Show(new Form { TopMost = true }, Properties.Resources.erase_measurement_done, Properties.Resources.InformationTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            MessageBox.Show(new Form { TopMost = true }, Properties.Resources.erase_measurement_empty, Properties.Resources.InformationTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Opens the control-center tab for the selected measurement once it passes the checks
        /// below.
        /// </summary>
        private void buttonSendControlCenter_Click(object sender, EventArgs e)
        {
            if (_ItemMeasureSelected == null)
            {
                MessageBox.Show(new Form { TopMost = true }, Properties.Resources.Please_click_on_a_measurement_first);
                return;
            }

            infoListViewMeasurement selectedInfo = (infoListViewMeasurement)_ItemMeasureSelected.Tag;
            // Rejects measurements with no last average, an average interval below 360, fewer than
            // 720 samples, or fast RMS enabled.
            if (double.IsNaN(selectedInfo.lastAvg) || infoListViewMeasurement.getMeasAvgInterval(_ItemMeasureSelected) < 360 || selectedInfo.samples < 720)
            {
                MessageBox.Show(new Form { TopMost = true }, Properties.Resources.Measurement_not_compatible_with_control_center);
                return;
            }

            if (selectedInfo.fastRMS)
            {
                MessageBox.Show(new Form { TopMost = true }, Properties.Resources.MaxFastRMS_not_compatible_with_control_center);
                return;
            }

            // Waits until the download progress bar reaches 100. Application.DoEvents keeps the
            // form responding during the wait.
            while (toolStripProgressBarDownload.ProgressBar.Value < 100)
            {
                Waiter.BlockingWait(1);
                Application.DoEvents();
            }

            // The page is loaded only once, while the browser is still empty and an internet check
            // passes. Loading then gets at most 3000 ms, polled every 100 ms, to reach Complete
            // before the tab opens.
            if (webBrowserControlCenter.DocumentText == "" && NetUtils.InternetConnectionCheckPasses())
            {
                webBrowserControlCenter.DocumentText = Properties.Resources.geocoding_CC3;
                Waiter waiter = new Waiter(3000);
                while (!waiter.hit && webBrowserControlCenter.ReadyState != WebBrowserReadyState.Complete)
                {
                    waiter.WaitForMs(100);
                }
            }

            GUI_ShowTabPageControlCenter();
            tabControlMain.SelectedTab = tabPageControlCenter;
            loadDataTabPageControlCenter(_ItemMeasureSelected.Index);
        }

        /// <summary>
        /// Fills the control-center fields for one measurement. The index is used both as a row of
        /// _measurementDataTable and as a position in _SamplesTable, so the two must stay in the
        /// same order as the list.
        /// </summary>
        private void loadDataTabPageControlCenter(int index)
        {
            // GPS fields and their Tags are blanked first, so a measurement without a fix does not
            // show the previous one's coordinates.
            TextBoxGPSY.Text = "";
            TextBoxGPSY.Tag = "";
            TextBoxGPSX.Text = "";
            TextBoxGPSX.Tag = "";
            TextHeight.Text = "";
            TextBoxProbe.Text = _measurementDataTable.Rows[index]["probe"].ToString();
            TextBoxSerial.Text = _smp.system.device_serial;

            // The stored date text is parsed with the current culture, and the DateTime is kept in
            // the Tag for later use.
            DateTime measureDate = DateTime.Parse(_measurementDataTable.Rows[index]["date_time"].ToString());
            TextBoxDate.Tag = measureDate;
            TextBoxDate.Text = measureDate.ToString(_dateFormat);
            TextBoxTime.Text = measureDate.ToString(_timeFormat);

            // The field value is the t_avg of the last sample row, so the table needs at least one
            // row and that column must hold a double for the cast below.
            TextBoxField.Tag = _SamplesTable[index].Rows[_SamplesTable[index].Rows.Count - 1]["t_avg"];
            TextBoxField.Text = ((double)TextBoxField.Tag).ToString();

            infoListViewMeasurement selectedInfo = (infoListViewMeasurement)_ItemMeasureSelected.Tag;
            // A NaN latitude means there is no GPS fix, so the coordinate fields stay empty and
            // the map script is not called.
            if (!double.IsNaN(selectedInfo.latitude))
            {
                TextBoxGPSY.Text = selectedInfo.latitude.ToString();
                TextBoxGPSX.Text = selectedInfo.longitude.ToString();
                TextHeight.Text = selectedInfo.height.ToString();
                TextBoxGPSY.Tag = selectedInfo.latitude;
                TextBoxGPSX.Tag = selectedInfo.longitude;

                object[] scriptArgs = new object[]
                {
                    selectedInfo.longitude,
                    selectedInfo.latitude,
                    Properties.Settings.Default.googleMapsZoom,
                    true
                };
                // The script receives longitude before latitude, then zoom and a flag, in the
                // order listed in scriptArgs. Document is null until the browser has loaded a page.
                if (webBrowserControlCenter.Document != null)
                    webBrowserControlCenter.Document.InvokeScript("codeLocation", scriptArgs);
            }
        }

        /// <summary>
        /// Hides the control-center tab, which also clears its fields.
        /// </summary>
        private void buttonCCCancel_Click(object sender, EventArgs e)
        {
            GuiUtils.CallMethodThatUpdatesControlUI(tabControlMain, new Action(GUI_HideTabPageControlCenter));
        }

        /// <summary>
        /// Sends the PC's local time to the device. Both factory buttons stay disabled until the
        /// SetTime callback enables them again.
        /// </summary>
        private void buttonFactorySyncDate_Click(object sender, EventArgs e)
        {
            DisableFactoryButtons();
            _smp.config.SetTime(DateTime.Now, new EventHandler<DeviceOperationEventArgs>(EnableFactoryButtons));
        }

        private void DisableFactoryButtons()
        {
            buttonFactorySyncDate.Enabled = false;
            buttonFactoryEraseAllData.Enabled = false;
        }

        /// <summary>
        /// Adapts the device-operation callback signature to the parameterless enable method.
        /// </summary>
        private void EnableFactoryButtons(object sender, DeviceOperationEventArgs args)
        {
            EnableFactoryButtons();
        }

        private void EnableFactoryButtons()
        {
            GuiUtils.EnableControl(buttonFactorySyncDate);
            GuiUtils.EnableControl(buttonFactoryEraseAllData);
        }

        /// <summary>
        /// Starts a firmware update only if a file was picked. Progress is reported through
        /// OnProgressGetMeasure.
        /// </summary>
        private void buttonUpdateFirmware_Click(object sender, EventArgs e)
        {
            if (openFileDialogUpdateFirmware.ShowDialog() == DialogResult.OK)
            {
                _smp.UpdateFirmware(openFileDialogUpdateFirmware.FileName, new ProgressChangedEventHandler(OnProgressGetMeasure), null);
            }
        }

        /// <summary>
        /// Runs through GuiUtils on the snapshot list once the snapshot query finishes, including
        /// when the result table is null.
        /// </summary>
        private void GUI_OnSnapshotsCompleteFillView(DataTable resultTable)
        {
            GUI_ListViewSnapshotsFill(resultTable);
            buttonSeeAllSnapshots.Visible = false;
            _screenShotsToBeUpdated = false;
        }

        private void OnTableSnapshotsComplete(object sender, BackGroundDataGotEventArgs event_args)
        {
            DataTable resultTable = event_args.result_DataTable;
            // An empty result is reported to the user unless screenshots or all data were just
            // deleted, where an empty table is expected.
            if (resultTable == null && _currentAction != actions.deleteScreenshots && _currentAction != actions.deleteAllData)
            {
                string message = Properties.Resources.SnapshotsEmpty;
                string caption = Properties.Resources.InformationTitle;
                MessageBox.Show(new Form { TopMost = true }, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            GuiUtils.CallMethodThatUpdatesControlUI<DataTable>(listViewSnapshots, new Action<DataTable>(GUI_OnSnapshotsCompleteFillView), resultTable);
        }

        /// <summary>
        /// Replaces the measurement table and rebuilds the list.
        /// </summary>
        private void GUI_OnMeasuresGotFillView(DataTable resultTable)
        {
            _measurementDataTable = resultTable;
            UpdateMeasurementTextbox(_measurementDataTable);
            // The ItemChecked handler is detached while the list is filled so that populating
            // items does not trigger check handling, then attached again.
            listViewMeasurement.ItemChecked -= listViewMeasurement_ItemChecked;
            GUI_ListViewMeasurementFill();
            listViewMeasurement.ItemChecked += listViewMeasurement_ItemChecked;
            textBoxSamples.Text = _samplesNumber.ToString();
            GUI_RefreshInfoSamples();
            _measurementsToBeUpdated = false;
        }

        private void OnTableMeasuresComplete(object sender, BackGroundDataGotEventArgs event_args)
        {
            DataTable resultTable = event_args.result_DataTable;
            // A null table shows the no-measurements message unless all data was just deleted. The
            // view is filled with the null table anyway.
            if (resultTable == null && _currentAction != actions.deleteAllData)
            {
                MessageBox.Show(new Form { TopMost = true }, _messageMeasureEmpty, _captionMEasureEmpty, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            GuiUtils.CallMethodThatUpdatesControlUI<DataTable>(listViewMeasurement, new Action<DataTable>(GUI_OnMeasuresGotFillView), resultTable);
        }

        /// <summary>
        /// A null table counts as zero measurements.
        /// </summary>
        private void UpdateMeasurementTextbox(DataTable measurementTable)
        {
            if (measurementTable == null)
            {
                GuiUtils.SetText(textBoxMeasurements, "0");
                return;
            }
            GuiUtils.SetText(textBoxMeasurements, measurementTable.Rows.Count.ToString());
        }

        /// <summary>
        /// Updates only the currently selected list item. It needs a data table result and a
        /// non-empty list.
        /// </summary>
        private void OnSingleMeasureSamplesNumberComplete(object sender, DataGotEventArgs event_args)
        {
            if (event_args.is_datatable && event_args.result_DataTable != null && listViewMeasurement.Items.Count > 0)
            {
                listviewUpdateSamplesInformation(event_args.result_DataTable, _ItemMeasureSelectedIndex);
            }
        }

        /// <summary>
        /// Parses a one-row count result and writes the sample count, last average and frequency
        /// into the list item at the given index. The count is also added to the running total
        /// _samplesNumber.
        /// </summary>
        private void listviewUpdateSamplesInformation(DataTable measures_table_temp, int index)
        {
            int firstId = 0;
            int samples = 0;
            double frequency = double.NaN;
            double lastAverage = double.NaN;
            ListView.ListViewItemCollection items = GuiUtils.GetListViewItems(listViewMeasurement);

            // Any row count other than one leaves the count at 0 and the frequency and average at
            // NaN.
            if (measures_table_temp.Rows.Count == 1)
            {
                try
                {
                    DataRow row = measures_table_temp.Rows[0];
                    // Cells arrive as strings: first id, last id, a second last id checked only by
                    // a trace, frequency, and last average in the default unit.
                    firstId = int.Parse((string)row[0]);
                    samples = int.Parse((string)row[1]);
                    if ((string)row[1] != (string)row[2])
                    {
                        DebugUtils.Trace("LAST AVERAGE no parece correcto, el ID <> IDmax");
                    }
                    // double.TryParse sets the output to 0 when parsing fails, so an unreadable
                    // frequency or average becomes 0 rather than staying NaN.
                    double.TryParse((string)row[3], NumberStyles.Any, CultureInfo.InvariantCulture, out frequency);
                    double.TryParse((string)row[4], NumberStyles.Any, CultureInfo.InvariantCulture, out lastAverage);
                    lastAverage = Physics.FieldUnits.convertFieldFromDefaultUnit(lastAverage, ((infoListViewMeasurement)items[index].Tag).units);
                    if (samples >= firstId)
                    {
                        // The count spans the inclusive id range. Example: first 101 and last 150
                        // give 50 samples. A last id below the first id gives 0.
                        samples = samples - firstId + 1;
                    }
                    else
                    {
                        samples = 0;
                    }
                }
                catch
                {
                    // Any parse or cast failure counts the measurement as having no samples.
                    samples = 0;
                }
            }

            _samplesNumber += samples;

            try
            {
                infoListViewMeasurement info = (infoListViewMeasurement)items[index].Tag;
                int samplesColumn = listViewMeasurement.Columns.IndexOfKey("samples");
                // Spectrum measurements show "FFT" instead of a count. Points mode adds " pts".
                // Other modes also store the last average on the item's info.
                if (infoListViewMeasurement.getMeasDataType(items[index]) == ProbeSpecs.Probes.DataType.Spectrum)
                {
                    GuiUtils.SetText(listViewMeasurement, index, samplesColumn, "FFT");
                }
                else
                {
                    GuiUtils.SetText(listViewMeasurement, index, samplesColumn, samples.ToString());
                    if (infoListViewMeasurement.getMeasSamplingMode(items[index]) == ProbeSpecs.Probes.SamplingMode.Points)
                    {
                        GuiUtils.SetText(listViewMeasurement, index, samplesColumn, samples.ToString() + " pts");
                    }
                    else
                    {
                        info.lastAvg = lastAverage;
                        GuiUtils.SetTag(listViewMeasurement, index, info);
                    }

                    if (infoListViewMeasurement.getMeasDataType(items[index]) == ProbeSpecs.Probes.DataType.Selective)
                    {
                        string frequencyText = string.Format(new FrequencyFormatProvider(), "{0:f}", frequency);
                        // The resolution shown is span divided by 400. Example: a span of 400000
                        // shows a resolution of 1000.
                        frequencyText += string.Format(new FrequencyFormatProvider(), " (" + Properties.Resources.Resolution + " {0:f})", info.span / 400);
                        GuiUtils.SetText(listViewMeasurement, index, listViewMeasurement.Columns.IndexOfKey("frequencies"), frequencyText);
                    }
                }
                info.samples = samples;
                GuiUtils.SetTag(listViewMeasurement, index, info);
            }
            catch (Exception ex)
            {
                ExceptionUtils.ReportProblem(ex);
            }

            GuiUtils.SetText(textBoxSamples, _samplesNumber.ToString());
        }

        /// <summary>
        /// Handles one step of the sample-count chain, then requests the count for the next item
        /// that still needs data. This keeps one request in flight at a time.
        /// </summary>
        private void OnMeasureSamplesNumberComplete(object sender, DataGotEventArgs event_args)
        {
            ListView.ListViewItemCollection items = GuiUtils.GetListViewItems(listViewMeasurement);
            // A cursor value of -2 stops the chain.
            if (_smp == null || listViewMeasurement == null || _indexItemListViewMeasurementToGetSamplesInformation == -2)
            {
                return;
            }

            if (event_args.is_datatable && event_args.result_DataTable != null && items != null && items.Count > 0)
            {
                listviewUpdateSamplesInformation(event_args.result_DataTable, _indexItemListViewMeasurementToGetSamplesInformation);

                int frequenciesColumn = listViewMeasurement.Columns.IndexOfKey("frequencies");
                // Skips items that already have a sample count of 0 or more and frequency text.
                // Example: after item 1, an item 2 holding 10 samples and a frequency is skipped
                // and item 3 is requested. The chain ends once the cursor passes the last item.
                do
                {
                    _indexItemListViewMeasurementToGetSamplesInformation++;
                    if (_indexItemListViewMeasurementToGetSamplesInformation >= items.Count)
                    {
                        return;
                    }
                }
                while (((infoListViewMeasurement)items[_indexItemListViewMeasurementToGetSamplesInformation].Tag).samples >= 0
                       && items[_indexItemListViewMeasurementToGetSamplesInformation].SubItems[frequenciesColumn].Text != "");

                // Asks for the next count with a 15000 timeout and this method as the callback.
                _smp.user_data.GetCountSamples(infoListViewMeasurement.getMeasId(items[_indexItemListViewMeasurementToGetSamplesInformation]), new EventHandler<DataGotEventArgs>(OnMeasureSamplesNumberComplete), 15000);
            }
        }

        /// <summary>
        /// Copies the best GPS fix into the selected measurement's info. Each of longitude,
        /// latitude, height and pdop is applied only if it parses, so a missing value keeps the old
        /// one.
        /// </summary>
        private void OnQuerybestGPSSampleComplete(object sender, DataGotEventArgs event_args)
        {
            DataTable resultTable = event_args.result_DataTable;
            if (resultTable != null && resultTable.Rows.Count == 1)
            {
                double value;
                if (getDoubleInvariant(resultTable.Rows[0]["lo"], out value))
                {
                    _ItemMeasureSelectedTag.longitude = value;
                }
                if (getDoubleInvariant(resultTable.Rows[0]["la"], out value))
                {
                    _ItemMeasureSelectedTag.latitude = value;
                }
                if (getDoubleInvariant(resultTable.Rows[0]["h"], out value))
                {
                    // Height arrives in meters, is converted when feet are chosen, and is rounded
                    // to 2 decimals.
                    if (_heightInFeet)
                    {
                        value = HeightInFeetFromMeter(value);
                    }
                    _ItemMeasureSelectedTag.height = Math.Round(value, 2);
                }
                if (getDoubleInvariant(resultTable.Rows[0]["pdop"], out value))
                {
                    _ItemMeasureSelectedTag.precision = value;
                }
                FillSampleHeaderSafe();
            }
        }

        /// <summary>
        /// Finds the list item whose info id equals the result's meas_id. It updates that item's
        /// last average, converted from the default unit to the item's units, and for selective
        /// data its frequency text. It stops at the first match.
        /// </summary>
        private void OnQueryLastSampleCompleteNoGui(object sender, DataGotEventArgs event_args)
        {
            ListView.ListViewItemCollection items = GuiUtils.GetListViewItems(listViewMeasurement);
            DataTable resultTable = event_args.result_DataTable;
            if (resultTable == null || resultTable.Rows.Count != 1)
            {
                return;
            }

            double value;
            int measId = (int)getInt(resultTable.Rows[0]["meas_id"]);
            foreach (ListViewItem item in items)
            {
                infoListViewMeasurement info = (infoListViewMeasurement)item.Tag;
                if (info.id != measId)
                {
                    continue;
                }

                if (getDoubleInvariant(resultTable.Rows[0]["t_avg"], out value))
                {
                    info.lastAvg = Physics.FieldUnits.convertFieldFromDefaultUnit(value, info.units);
                }
                if (getDoubleInvariant(resultTable.Rows[0]["f"], out value) && infoListViewMeasurement.getMeasDataType(item) == ProbeSpecs.Probes.DataType.Selective)
                {
                    string frequencyText = string.Format(new FrequencyFormatProvider(), "{0:f}", value);
                    frequencyText += string.Format(new FrequencyFormatProvider(), " (" + Properties.Resources.Resolution + " {0:f})", info.span / 400);
                    GuiUtils.SetText(listViewMeasurement, item.Index, listViewMeasurement.Columns.IndexOfKey("frequencies"), frequencyText);
                }
                return;
            }
        }

        /// <summary>
        /// Accepts only a single-row result, then updates the list data and redraws the sample
        /// header.
        /// </summary>
        private void OnQueryLastSampleComplete(object sender, DataGotEventArgs event_args)
        {
            DataTable resultTable = event_args.result_DataTable;
            if (resultTable != null && resultTable.Rows.Count == 1)
            {
                OnQueryLastSampleCompleteNoGui(sender, event_args);
                FillSampleHeaderSafe();
            }
        }
    }
}
