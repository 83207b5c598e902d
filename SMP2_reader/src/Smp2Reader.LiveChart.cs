/*
 * Handles mouse and button input for the live chart view. Hovering over a point shows a tooltip. A
 * click without dragging places the FFT cursor and sends the matching bin index to the device
 * display. Other handlers toggle freeze, filtering mode, log axis and panel collapse, keep the
 * spectrogram image aligned to the chart's plot area, and export the averaged spectrum. MouseDown
 * stores the press location in _chartPointMouseDown, and MouseUp compares against it, so the two
 * must fire in that order. MouseMove keeps the last pointer position in _prevPosition.
 */
using System;
using System.IO.Compression;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Drawing;
using Physics;
using Smp;
using Microsoft.Win32;
using Utils;
using Smp2Commands;
using ProbeSpecs;

namespace SMP2_reader
{
    public partial class Smp2Reader : Form
    {
        /// <summary>
        /// Shows a value tooltip when the pointer sits on a data point. Repeated events at the same
        /// pixel return early, so the tooltip is not removed and shown again.
        /// </summary>
        private void chartLiveFFT_MouseMove(object sender, MouseEventArgs e)
        {           
            var currPosition = e.Location;
            if (_prevPosition.HasValue && currPosition == (Point)_prevPosition)
                return;
            
            // The tooltip is cleared before the hit test, so it disappears as soon as the pointer
            // leaves a point.
            _tooltip.RemoveAll();
            _prevPosition = currPosition;

            // Any exception from hit testing or formatting is caught and ignored, and the handler
            // just ends.
            try
            {
                // With ignoreTransparent false, every data point element under the pixel is
                // returned and each one is checked.
                var results = chartLive.HitTest(currPosition.X, currPosition.Y, false, ChartElementType.DataPoint);
                foreach (var result in results)
                {
                    if (result.ChartElementType == ChartElementType.DataPoint)
                    {
                        DataPoint prop = result.Object as DataPoint;
                        if (prop != null)
                        {
                            // The point's values are converted to pixels for comparison with the
                            // pointer. The tolerance is under 1 px horizontally and under 3 px
                            // vertically: a pointer at X 100 matches a point at 100.6 but not one
                            // at 101.
                            var pointXPixel = result.ChartArea.AxisX.ValueToPixelPosition(prop.XValue);
                            var pointYPixel = result.ChartArea.AxisY.ValueToPixelPosition(prop.YValues[0]);

                            // check if the cursor is really close to the point
                            if (Math.Abs(currPosition.X - pointXPixel) < 1 && Math.Abs(currPosition.Y - pointYPixel) < 3)
                            {
                                // The unit label follows the units shown on the device, and is
                                // empty when no status has been received.
                                string unitString = !(_answerLastStatus == null) ? Physics.FieldUnits.GetUnitString(_unitsDisplayedOnSMP) : "";

                                // For FFT data X is a frequency and goes through
                                // FrequencyFormatProvider. Otherwise X is an OLE Automation date
                                // and is converted with DateTime.FromOADate. The tooltip is drawn
                                // 5 px right of and 15 px above the pointer.
                                if (_answerLastStatus.data_type == ProbeSpecs.Probes.DataType.FFT)
                                {
                                    _tooltip.Show(Properties.Resources.Freq_colon + " " + string.Format(new FrequencyFormatProvider(), "{0:f}", prop.XValue) + ", " + Properties.Resources.Value_colon + " " + prop.YValues[0].ToString() + " " + unitString, this.chartLive, currPosition.X + 5, currPosition.Y - 15);
                                }
                                else
                                {
                                    _tooltip.Show(Properties.Resources.Date_colon + " " + DateTime.FromOADate(prop.XValue).ToString() + ", " + Properties.Resources.Value_colon + " " + prop.YValues[0].ToString() + " " + unitString, this.chartLive, currPosition.X + 5, currPosition.Y - 15);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Remembers the press location so MouseUp can tell a click from a drag.
        /// </summary>
        private void chartLiveFFT_MouseDown(object sender, MouseEventArgs e)
        {
            _chartPointMouseDown = e.Location;
        }


        /// <summary>
        /// Moves the chart's vertical X cursor to the frequency and writes the frequency, value and
        /// unit into the cursor label.
        /// </summary>
        private void chartLiveFFTUpdateCursor(float freq_hz, double value, FieldUnits.Units units)
        {
            chartLive.ChartAreas[0].CursorX.Position = freq_hz;
            
            GuiUtils.SetText(labelCursorFFT, Properties.Resources.Freq_colon + " " + String.Format(new FrequencyFormatProvider(), "{0:f}", freq_hz) + " " + Environment.NewLine +
                Properties.Resources.Value_colon + " " + value.ToString() + " " + FieldUnits.GetUnitString(units));
        }

        /// <summary>
        /// The state is read from the Tag rather than the button text, so the check still works
        /// when the text is localized.
        /// </summary>
        private void buttonFreeze_click(object sender, EventArgs e) 
        {
            if ((string)buttonFreeze.Tag == "Freeze")
            {
                _liveViewFreeze = true;
                GuiUtils.SetTag(buttonFreeze, "Unfreeze");
                GuiUtils.SetText(buttonFreeze, Properties.Resources.Unfreeze);
            }
            else
            {
                _liveViewFreeze = false;
                GuiUtils.SetTag(buttonFreeze, "Freeze");
                GuiUtils.SetText(buttonFreeze, Properties.Resources.Freeze);
            }
        }

        /// <summary>
        /// Acts only when status is known and the button is released on the exact pixel where it
        /// was pressed; any drag is ignored.
        /// </summary>
        private void chartLiveFFT_MouseUp(object sender, MouseEventArgs e)
        {
            if (_answerLastStatus == null)
                return;

            if (e.Location != _chartPointMouseDown)
                return;

            // Only the first hit result is used, and it must be a data point with a valid index.
            var results = chartLive.HitTest(e.X, e.Y, true, ChartElementType.DataPoint);
            if (results.Length == 0)
                return;

            if (results[0].PointIndex < 0)
                return;
            
            if (results[0].ChartElementType != ChartElementType.DataPoint)
                return;
            
            int index = results[0].PointIndex;
            // The index is checked against the FFT series before its point is read.
            if (index >= 0 && index < chartLive.Series["FFT"].Points.Count)
            {
                float xVal = (float)chartLive.Series["FFT"].Points[index].XValue;
                float yVal = (float)chartLive.Series["FFT"].Points[index].YValues[0];
                
                // Nothing happens if the cursor is already at this frequency, so the same position
                // is not resent to the device.
                if (chartLive.ChartAreas[0].CursorX.Position != xVal)
                {
                    _fft_cursor_just_moved = true;
                    // The value is rounded with RoundDecimalsGivenValue before it is shown.
                    chartLiveFFTUpdateCursor(xVal, FieldUnits.RoundDecimalsGivenValue((double)yVal), _unitsDisplayedOnSMP);
                    if (chartLive.Series["FFT"].Points.Count >= 2)
                    {
                        // The chart index becomes a device bin index by adding the first point's
                        // offset in bins, which assumes even spacing and needs at least two
                        // points. For example, a first point at 50 Hz with 10 Hz spacing and a
                        // clicked index of 3 gives 3 + round(50 / 10) = 8.
                        double distanceBetweenPointsX = chartLive.Series["FFT"].Points[1].XValue - chartLive.Series["FFT"].Points[0].XValue;
                        double FFTfirstValue = chartLive.Series["FFT"].Points[0].XValue;
                        if (distanceBetweenPointsX > 0)
                        {
                            index += (int)Math.Round(FFTfirstValue / distanceBetweenPointsX, 0);
                            _smp.lcd.SetCursorInFFT(index, null, TIMER_LIVE_FAST_PERIOD_MS);
                        }
                    }
                }
            }
        }

        private void logDebugTracesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UtilityForms.FormLogDebugTracesConf formLogDbgCtrl = new UtilityForms.FormLogDebugTracesConf();
            formLogDbgCtrl.ShowDialog();
        }

        /// <summary>
        /// Asks where to save, then requests log.txt from the device disk, with
        /// OnDeviceLogUploadComplete as the completion callback.
        /// </summary>
        private void deviceLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            saveFileDialog.InitialDirectory = OsUtils.GetUserFolder();
            saveFileDialog.FileName = "device_log.txt";
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
                _smp.disk.GetFile("log.txt", OnDeviceLogUploadComplete, null);
        }

        /// <summary>
        /// Each of the three filtering buttons sends one mode to the probe, with 2000 as the last
        /// argument. It then clears the live charts on the chart's UI thread so the display
        /// restarts under the new mode.
        /// </summary>
        private void buttonLiveStaticField_Click(object sender, EventArgs e)
        {
            _smp.probe.SetStaticVariableFiltering(Physics.EmData.Filtering.NON_VARIABLE_CURRENTS, null, 2000);
            GuiUtils.CallMethodThatUpdatesControlUI(chartLive, GUI_ClearLiveCharts);
        }

        private void buttonLiveStaticVariableField_Click(object sender, EventArgs e)
        {
            _smp.probe.SetStaticVariableFiltering(Physics.EmData.Filtering.VARIABLE_BY_CURRENTS, null, 2000);
            GuiUtils.CallMethodThatUpdatesControlUI(chartLive, GUI_ClearLiveCharts);
        }

        private void buttonLiveVariableField_Click(object sender, EventArgs e)
        {
            _smp.probe.SetStaticVariableFiltering(Physics.EmData.Filtering.VARIABLE_BY_VOLTAGES, null, 2000);
            GuiUtils.CallMethodThatUpdatesControlUI(chartLive, GUI_ClearLiveCharts);
        }

        /// <summary>
        /// The handler detaches itself while it checks items, so setting Checked in the loop does
        /// not re-enter it. With Shift held and exactly two items checked, every item between them
        /// is checked: if items 2 and 6 are checked, items 3, 4 and 5 become checked.
        /// </summary>
        private void listViewMeasurement_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            listViewMeasurement.ItemChecked -= listViewMeasurement_ItemChecked;
            
            // allow multiple selection via "shift" key
            if ((ModifierKeys == Keys.Shift) && (listViewMeasurement.CheckedItems.Count == 2))
            {
                int index1 = listViewMeasurement.CheckedItems[0].Index;
                int index2 = listViewMeasurement.CheckedItems[1].Index;
                for (int i = index1 + 1; i < index2; i++)
                {
                    listViewMeasurement.Items[i].Checked = true;
                }
            }
            
            listViewMeasurement.ItemChecked += listViewMeasurement_ItemChecked;
            // The first column header is set to "-" whenever at least one item is checked.
            if (listViewMeasurement.CheckedItems.Count > 0)
            {
                listViewMeasurement.Columns[0].Text = "-";
            }
        }

        private void buttonWPH_DC_Zero_FAKE_Click(object sender, EventArgs e)
        { 
        }

        private void buttonLiveReset_FAKE_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// License information is refreshed each time the Tools menu opens.
        /// </summary>
        private void toolsToolStripMenuItem_DropDownOpened(object sender, EventArgs e)
        {
            refreshInfoLicenses();
        }
        
        private void buttonLiveLimitLines_Click(object sender, EventArgs e)
        {
            GuiUtils.SetControlVisibility(listViewLiveChartLimitLines, !listViewLiveChartLimitLines.Visible);
        }
        
        private void buttonLiveLogAxis_Click(object sender, EventArgs e)
        {
            if (chartLive.ChartAreas[0].AxisX.IsLogarithmic)
            {
                // Setting Minimum to NaN returns the linear axis to an automatic minimum.
                chartLive.ChartAreas[0].AxisX.Minimum = Double.NaN;
                chartLive.ChartAreas[0].AxisX.IsLogarithmic = false;   
            }
            
            else
            {
                // Before the axis switches to logarithmic, a first point at zero or below is removed and the axis
                // minimum is pinned to the new first point. SuppressExceptions keeps the chart
                // from throwing on values a logarithmic axis cannot draw.
                if (chartLive.Series[0].Points.Count > 0 && chartLive.Series[0].Points[0].XValue <= 0)
                    chartLive.Series[0].Points.RemoveAt(0);
                if (chartLive.Series[0].Points.Count > 0)
                    chartLive.ChartAreas[0].AxisX.Minimum = chartLive.Series[0].Points[0].XValue;
                
                chartLive.SuppressExceptions = true;
                chartLive.ChartAreas[0].AxisX.IsLogarithmic = true;
            }
        }

        /// <summary>
        /// Aligns the spectrogram picture box horizontally with the plot area of whichever chart is
        /// visible, so its width spans the X axis range. It does nothing when neither chart is
        /// visible or when an axis limit is still automatic (NaN).
        /// </summary>
        void GUI_ResizeSpectromgram()
        {
            System.Windows.Forms.DataVisualization.Charting.ChartArea caSrc;
            if (chartLive.Visible)
            {
                caSrc = chartLive.ChartAreas[0];
            }
            else if (spectrumAveragerViewerControl_Live.Visible)
            {
                caSrc = spectrumAveragerViewerControl_Live.ChartAreas[0];
            }
            else
            {
                return;
            }

            if (double.IsNaN(caSrc.AxisX.Minimum) || double.IsNaN(caSrc.AxisX.Maximum))
                return;

            // The axis minimum and maximum are converted to pixels. For example, 60 and 560 place
            // the box at chartLive's X plus 60 with a width of 500. The offset uses chartLive's
            // location for either source chart.
            var gx0 = caSrc.AxisX.ValueToPixelPosition(caSrc.AxisX.Minimum);
            var gx1 = caSrc.AxisX.ValueToPixelPosition(caSrc.AxisX.Maximum);
            
            pictureBoxSpectrogram.Location = new Point((int)gx0 + chartLive.Location.X, pictureBoxSpectrogram.Location.Y);
            pictureBoxSpectrogram.Width = (int)(gx1 - gx0);
        }
        
        /// <summary>
        /// Moving the splitter changes the chart width, so the spectrogram is realigned.
        /// </summary>
        private void splitContainerVertical_SplitterMoved(object sender, SplitterEventArgs e)
        {
            GUI_ResizeSpectromgram();
        }

        /// <summary>
        /// Double-clicking collapses the first panel and shows a small picture box that restores it
        /// on click.
        /// </summary>
        private void splitContainer3_DoubleClick(object sender, EventArgs e)
        {
            splitContainer3.Panel1Collapsed = true;
            pictureBoxUnCollapse.Visible = true;
        }

        private void pictureBoxUnCollapse_Click(object sender, EventArgs e)
        {
            splitContainer3.Panel1Collapsed = false;
            pictureBoxUnCollapse.Visible = false;
        }

        /// <summary>
        /// Works the same way for the spectrogram panel, which is collapsed here and restored by
        /// its own picture box.
        /// </summary>
        private void splitContainer_FFT_Spectrogram_DoubleClick(object sender, EventArgs e)
        {
            splitContainer_FFT_Spectrogram.Panel2Collapsed = true;
            pictureBoxUnCollapseSpectrogram.Visible = true;
        }

        private void pictureBoxUnCollapseSpectrogram_Click(object sender, EventArgs e)
        {
            splitContainer_FFT_Spectrogram.Panel2Collapsed = false;
            pictureBoxUnCollapseSpectrogram.Visible = false;
        }

        /// <summary>
        /// Exports the averaged spectrum chart, not chartLive, as FFT data. The device serial,
        /// firmware and model text boxes and the date and height settings are passed along. The
        /// message box is owned by a new TopMost form so it appears above other windows.
        /// </summary>
        private void buttonExportChart_Click(object sender, EventArgs e)
        {
            saveFileDialog.Filter = "Excel files (.xlsx)|*.xlsx";
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ExportGraphToExcel exportGraph = new ExportGraphToExcel(saveFileDialog.FileName, textBoxFactoryDevSerial.Text, textBoxFactoryFirmVersion.Text, textBoxFactoryModel.Text, _longDateTimeFormat, _longDateTimeFormatWithMillisecond, _heightInFeet);
                exportGraph.exportGraph(spectrumAveragerViewerControl_Live.Chart, ProbeSpecs.Probes.DataType.FFT);
                MessageBox.Show(new Form { TopMost = true }, string.Format(Properties.Resources.Export_done), Properties.Resources.InformationTitle);
            }
          }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; 
        /// otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        }
}
