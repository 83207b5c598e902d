/*
 * Keeps the main form in step with the device connection, and shows the device's system, expansion
 * board, license, clock and sample storage information. A connection change runs
 * HandleDeviceConnectionStatusChange, which applies the connected or disconnected control set on
 * the UI thread. A non-fiber connection then reloads measurements, while a fiber connection
 * selects the live tab and starts the live timer. The disconnected set disables the device actions
 * and clears views and selections. refreshInfoSystem hides features by firmware version and may
 * queue product registration onto this form's UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Threading;
using System.Security.Permissions;

using ProbeSpecs;
using Microsoft.Win32;
using Smp;

using Utils;
using BatteryIndicator;
using Smp2Commands;
using Network;
using GeoLoc;


namespace SMP2_reader
{
    public partial class Smp2Reader : Form
    {       
        protected void my_smp2_ConnectionStateChanged(object sender, ConnectionEventArgs event_args)
        {
            HandleDeviceConnectionStatusChange();
        }

        private void HandleDeviceConnectionStatusChange()
        {
            // Returns once the form is disposed or before its handle exists, so no control updates
            // are attempted on a form without a window.
            if (this.IsDisposed || !this.IsHandleCreated)
            {
                return;
            }
            
            // The device log menu follows the connection state, enabled only while connected.
            GuiUtils.SetControlEnabledState(deviceLogToolStripMenuItem, _smp.comms.is_connected);

            if (_smp.comms.is_connected)
            {
                DebugUtils.Trace("Smp2Reader - SMP2 connected via " + (_smp.comms.is_connected_usb ? "USB" : "fiber") + " @ " + _smp.comms.com_port_name);

                Utils.GuiUtils.CallMethodThatUpdatesControlUI(this, GUI_SetDeviceConnectedControls);

                // Non-fiber connections reload the measurement list directly. Fiber connections
                // only set _measurementsToBeUpdated, then switch to the live tab with its timer
                // running.
                if (!_smp.comms.is_connected_fiber)
                {
                    reloadMeasurementsNonBlocking();
                
                }
                else
                {
                    _measurementsToBeUpdated = true;
                    Utils.GuiUtils.SetSelectedTab(tabControlMain, tabPageLive);                    
                    EnableLiveTimer();
                }
            }
            else
            {
                Utils.GuiUtils.CallMethodThatUpdatesControlUI(this, GUI_SetDeviceDisconnectedControls);
                DebugUtils.Trace("Smp2Reader - SMP2 disconnected");
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }
        

        /// <summary>
        /// calls all the graphical methods needed to refresh the state in which the application is active to connect to a device 
        /// </summary>
        protected void GUI_SetDeviceConnectedControls()
        {
            GuiUtils.SetToolStripText(toolStripStatusLabelGeneral, String.Format(Properties.Resources.device_connected, Properties.Settings.Default.SMP2) + " (" + _smp.comms.com_port_name + ")");
            GuiUtils.SetImage(statusStrip1, toolStripStatusLabelIconConnectionState, Properties.Resources.connected);
            

            GuiUtils.EnableControl(buttonFactoryEraseAllData);
            GuiUtils.EnableControl(buttonFactorySyncDate);
            GuiUtils.EnableControl(buttonStartStopMeasurement);
            GuiUtils.EnableControl(buttonSendControlCenter);
            GuiUtils.EnableControl(buttonEraseSnapshots);
            GuiUtils.EnableControl(buttonEraseMeasurement);            
            GuiUtils.EnableControl(buttonExportMeasurement);
            GuiUtils.EnableControl(buttonEraseMeasurement);
            GuiUtils.EnableControl(buttonSaveSnapshots);
            GuiUtils.EnableControl(buttonSeeAllSnapshots);

            GuiUtils.EnableControl(updateFirmwareToolStripMenuItem);
            GuiUtils.EnableControl(reloadMeasurementsToolStripMenuItem);
            GuiUtils.EnableControl(reloadSnapshotsToolStripMenuItem);
            GuiUtils.EnableControl(buttonMakeScreenshot);
            GuiUtils.EnableControl(updateToolStripMenuItem);
            

            // The live tab is shown only for fiber connections. While hidden it is parked in
            // _my_hidden_tabs, and the Contains checks keep it from being added or removed twice
            // when this runs again.
            if (_smp.comms.is_connected_fiber)
            {
                if (_my_hidden_tabs.Contains(tabPageLive))
                {
                    _my_hidden_tabs.Remove(tabPageLive);
                    tabControlMain.TabPages.Add(tabPageLive);
                }                
            }
            else
            {
                if (tabControlMain.TabPages.Contains(tabPageLive))
                {
                    _my_hidden_tabs.Add(tabPageLive);
                    tabControlMain.TabPages.Remove(tabPageLive);
                }   
            }

            // Tab behaviour is applied after the live tab has been added or removed.
            HandleTabBehaviourOnStartEvent();
        }
        
        /// <summary>
        /// Class product registration using default culture language
        /// </summary>
        protected void registerUnit()
        {    
            GuiUtils.EnableControl(productRegistrationToolStripMenuItem);

            // The registration form opens on its own only if it has not been asked this session,
            // the tobeRegistered setting is on and the internet check passes. The menu item is
            // enabled first, so manual registration stays available either way.
            if (_registrationAlreadyAskInSession ||
                !Properties.Settings.Default.tobeRegistered ||
                !NetUtils.InternetConnectionCheckPasses()
                )
            {
                
                return;
            }

            InitAndOpenRegistrationForm();
        }


        private void productRegistrationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            InitAndOpenRegistrationForm();
        }

        private void InitAndOpenRegistrationForm()
        {
            // The registration form is shown on this form's UI thread, without a message loop of
            // its own: under Mono a second loop on another thread hangs the X11 driver (ScrollWindow)
            // and kept the process alive after exit. One loop serves every window, and the form ends
            // with the program.
            this.BeginInvoke(new MethodInvoker(Thread_InitAndOpenRegistrationForm));
        }

        private void Thread_InitAndOpenRegistrationForm()
        {
            // The flag is set when the queued call runs. A registerUnit call made before that can
            // still start a second form.
            _registrationAlreadyAskInSession = true;

            // The form receives the device serial and the two-letter ISO language of the current
            // culture.
            new Registration(_smp.system.device_serial,

                    System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
                    .Show();
        }

        /// <summary>
        /// calls to all graphical methods to revert to the state in which the SMP2 reader is active to be able to connect to a device 
        /// </summary>
        protected void GUI_SetDeviceDisconnectedControls()
        {
            GuiUtils.SetToolStripText(toolStripStatusLabelGeneral, String.Format(Properties.Resources.device_not_connected, Properties.Settings.Default.SMP2));
            GuiUtils.SetImage(statusStrip1, toolStripStatusLabelIconConnectionState, Properties.Resources.disconnected);              
            

            GuiUtils.DisableControl(buttonFactoryEraseAllData);
            GuiUtils.DisableControl(buttonFactorySyncDate);
            GuiUtils.DisableControl(buttonStartStopMeasurement);
            GuiUtils.DisableControl(buttonSendControlCenter);
            GuiUtils.DisableControl(buttonEraseSnapshots);
            GuiUtils.DisableControl(buttonEraseMeasurement);
            GuiUtils.DisableControl(buttonExportMeasurement);
            GuiUtils.DisableControl(buttonEraseMeasurement);
            GuiUtils.DisableControl(buttonSaveSnapshots);
            GuiUtils.DisableControl(buttonSeeAllSnapshots);

            GuiUtils.DisableControl(updateFirmwareToolStripMenuItem);
            GuiUtils.DisableControl(reloadMeasurementsToolStripMenuItem);
            GuiUtils.DisableControl(reloadSnapshotsToolStripMenuItem);
            GuiUtils.DisableControl(buttonMakeScreenshot);
            GuiUtils.DisableControl(updateToolStripMenuItem);


            // Resets state tied to the device: screenshots are flagged for reload and any
            // measurement download counts as ended. The selected measurement becomes null with
            // index -1, and GUI_FillSampleHeader reads rows by that index, so it needs a new
            // selection first.
            _screenShotsToBeUpdated = true;

            _MeasurementDownloadInProgress = false;
            useWaitCursor(false);
            listViewMeasurement.Items.Clear();

            _ItemMeasureSelected = null;
            _ItemMeasureSelectedIndex = -1;

            dataGridSamplesClear();

            textBoxValuesHeaderFrequencies.Text = string.Empty;
            textBoxValuesHeaderLatitude.Text = string.Empty;
            textBoxValuesHeaderLongitude.Text = string.Empty;
            textBoxValuesHeaderProbe.Text = string.Empty;
            labelHeaderRMSorPeak.Text = string.Empty;

            chart1.Series.Clear();

            _MeasurementTemporalInformation.Clear();
            _MeasurementFFTInformation.Clear();

            listViewSnapshots.Items.Clear();
            pictureBoxScreenshots.Image = null;
           
            textBoxFactoryDevSerial.Text = string.Empty;
            textBoxFactoryFirmExpVersion.Text = string.Empty;
            textBoxFactoryFirmVersion.Text = string.Empty;
            textBoxFactoryHWVersion.Text = string.Empty;
            textBoxFactoryMicroSerial.Text = string.Empty;
            textBoxFactoryModel.Text = string.Empty;

            clockTextBoxFactoryDateTime.StopAndClear();

            textBoxDiskFree.Text = string.Empty;
            textBoxDiskTotal.Text = string.Empty;
            textBoxDiskUsed.Text = string.Empty;
            textBoxMeasurements.Text = string.Empty;
            textBoxSamples.Text = string.Empty;            

            GuiUtils.CallMethodThatUpdatesControlUI(chartLive, GUI_ClearLiveCharts);
            
            _spectrogram.Clear(ref pictureBoxSpectrogram);
        }
       
        /// <summary>
        /// Display information of the expansion board on the GUI only if it exists and data is valid and 
        /// hide it if does not exist
        /// </summary>
        private void refreshInfoExpansion() // Display Expansion board information
        {
            // The version text is written only when the expansion data is valid and the board is
            // present, but visibility follows is_present alone. With invalid data, a visible box
            // keeps whatever text it held before.
            if (_smp.expansion_400k.data_is_valid)
            {
                if (_smp.expansion_400k.is_present)
                {
                    GuiUtils.SetText(textBoxFactoryFirmExpVersion, _smp.expansion_400k.version.ToString());                   
                }
            }

            GuiUtils.SetControlVisibility(textBoxFactoryFirmExpVersion, _smp.expansion_400k.is_present);
            GuiUtils.SetControlVisibility(labelFactoryFirmExpV, _smp.expansion_400k.is_present);
        }

        /// <summary>
        /// Display the Expansion board update option only when the device is licensed
        /// </summary>
        private void refreshInfoLicenses()
        {
            // The update menu is enabled only when license info is valid, the license type is
            // FreeLicensePrimes or Osmosis, and the board reports it can be updated; every other
            // case disables it.
            bool expansionBoardUpdateActive = false;

            if (_smp.system.licenses.info_is_valid)
            {
                if (_smp.system.licenses.probe_license_type == Probes.ProbeLicenseType.FreeLicensePrimes ||
                _smp.system.licenses.probe_license_type == Probes.ProbeLicenseType.Osmosis)
                {
                    if (_smp.expansion_400k.can_be_updated)
                    {
                        expansionBoardUpdateActive = true;
                    }
                }  
            }            

            GuiUtils.SetControlEnabledState(updateExpBoardToolStripMenuItem, expansionBoardUpdateActive);
        }

        /// <summary>
        /// Display the main information: serial number of the device, Hardaware version, Firmware's version, model,...
        /// if the information is valid.
        /// </summary>
        private void refreshInfoSystem() // Display System information in GUI
        {
            if (_smp.system.info_is_valid)
            {
                GuiUtils.SetText(textBoxFactoryDevSerial, _smp.system.device_serial);
                GuiUtils.SetText(textBoxFactoryHWVersion, _smp.system.hw_version.ToString());
                GuiUtils.SetText(textBoxFactoryMicroSerial, _smp.system.ucontroller_serial);
                GuiUtils.SetText(textBoxFactoryFirmVersion, _smp.system.fw_version.ToString());
                                
                SetSmp2_or_Smp_Texts();

                // Features newer than the connected firmware are hidden by comparing fw_version
                // with the Smp2Specs thresholds. This method only hides these controls and never
                // shows them.
                if (_smp.system.fw_version < Smp2Specs.FEATURE_MEASUREMENT_NAME)
                {
                    GuiUtils.HideControl(labelMeasurementName);
                    GuiUtils.HideControl(textBoxMeasurementName);                    
                }

                if (_smp.system.fw_version < Smp2Specs.FEATURE_DELETE_ALL_DATA)
                {
                    GuiUtils.HideControl(buttonFactoryEraseAllData);
                }
                if (_smp.system.fw_version < Smp2Specs.FEATURE_FREQUENCY_LOG)
                {
                    GuiUtils.HideControl(buttonLiveFrequencialLog);
                }

                // Registration is checked every time valid system info is refreshed; the guards in
                // registerUnit decide whether a form opens.
                registerUnit();                
            }            
        }

        /// <summary>
        /// Refresh the time with the current date and time of the device when it is connected and we get the data
        /// </summary>
        private void refreshInfoConfig()
        {           
            DateTime currentDeviceTime;
            
            // The device's local_time string sets the clock only when it parses as a date;
            // otherwise the clock keeps its previous value. The second Parse reads the same
            // string, so it matches the TryParse result.
            if (DateTime.TryParse(_smp.config.local_time, out currentDeviceTime))
            {
                clockTextBoxFactoryDateTime.SetTime(DateTime.Parse(_smp.config.local_time));
            }
        }


        /// <summary>
        /// Show the samples memory usage information: the disc that we have, the free and the used space,
        /// we transform this data in a dictionaty
        /// </summary>
        private void GUI_RefreshInfoSamples()
        {
            // Storage is drawn against a fixed capacity of 1,000,000 samples. With _samplesNumber
            // = 250,000, free is 750,000 and used is 250,000, a 75/25 pie. Free is clamped at 0
            // when the count exceeds the capacity.
            long samples_free = Math.Max(1000000  - _samplesNumber, 0);
            long samples_used = _samplesNumber;

            // Both counts are divided by 10 together until each fits in an int, keeping their
            // ratio roughly intact for the pie. Free is at most 1,000,000, so only a used count
            // above Int32.MaxValue triggers this: 3,000,000,000 becomes 300,000,000 after one
            // pass.
            while (samples_free > Int32.MaxValue || samples_used > Int32.MaxValue)
            {
                samples_free /= 10;
                samples_used /= 10;
            }

            Dictionary<string, int> spaceUsage = new Dictionary<string, int> {
                                                { "Free",  (int)samples_free },
                                                { "Used",  (int)samples_used }
                                            };

            chartDiskUse.Series[0].Points.Clear();

            chartDiskUse.Series[0].ChartType = SeriesChartType.Pie;

            foreach (string element in spaceUsage.Keys)
            {
                chartDiskUse.Series[0].Points.AddXY(element, spaceUsage[element]);
            }

            chartDiskUse.Series[0].IsValueShownAsLabel = false;
            chartDiskUse.Series[0].IsXValueIndexed = true;
            chartDiskUse.Series[0].IsVisibleInLegend = false;
            chartDiskUse.Series[0]["PieLabelStyle"] = "Disabled";
            // Colours are set by point position: the first point, from the Free key added first,
            // is green and the second, Used, is red.
            chartDiskUse.Series[0].Points[0].Color = Color.Green;
            chartDiskUse.Series[0].Points[1].Color = Color.Red;           
        }

    }

	            
}
