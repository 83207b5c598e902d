/*
 * Shows live probe samples from an SMP2 device, and SetDevice must run before any sampling or
 * measure button use. SetDevice creates a Smp2SampleController whose OnNewSample events drive
 * OnSampleDataUpdated, which feeds the graph, sample panel, gain view and power rail boxes and
 * writes a tab-separated line through Log. Log writes to file only after a path is chosen with the
 * "Log to file..." link. Probe serial changes, manual sensor input changes, autozero status and
 * post-autozero offsets go through the same Log. The graph layout is re-fitted when the control is
 * shown, when it resizes and, after first being shown, when its parent resizes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ProbeSpecs;
using Smp;
using Smp2Commands;
using Utils;
using Firmware;
using Physics;
using System.IO;
using static ProbeSpecs.Probes;

namespace Smp2Controls
{
    public partial class Smp2SampleView : UserControl
    {
        /// <summary>
        /// Replaced on every SetDevice call, after the old controller's OnNewSample handler is
        /// detached.
        /// </summary>
        protected Smp2SampleController _sample_controller;
        protected SMP2 _smp2;
        /// <summary>
        /// Empty means file logging is off, and Log then only traces.
        /// </summary>
        private string _log_path = String.Empty;
        /// <summary>
        /// Set in SetDevice to the current serial, so LogProbeInfo writes nothing until the probe
        /// serial changes from it.
        /// </summary>
        String _last_logged_probe_serial = String.Empty;

        public Smp2SampleView()
        {
            InitializeComponent();

            // One handler re-fits the layout on every visibility change; the other runs once and
            // then hooks the parent's Resize.
            this.VisibleChanged += new EventHandler(Smp2SampleView_VisibleChanged);
            this.VisibleChanged += new EventHandler(OnShownSubscribeToParentResizing);
            this.Resize += new EventHandler(OnResize);
        }

        void Smp2SampleView_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                GuiUtils.CallMethodThatUpdatesControlUI(this, GUI_SetControlSizesAndLocations);
            }
        }

        /// <summary>
        /// Only the sample controller's handler is detached on a repeated call; the probe, sensor
        /// input and autozero handlers are added again on each call.
        /// </summary>
        public void SetDevice(SMP2 smp2)
        {
            _smp2 = smp2;

            if (_sample_controller != null)
            {
                _sample_controller.OnNewSample -= OnSampleDataUpdated;
            }

            _sample_controller = new Smp2SampleController(_smp2);
            _sample_controller.OnNewSample += OnSampleDataUpdated;

            // Initialize the log
            _last_logged_probe_serial = _smp2.probe.serial;
            // Any probe data update re-checks the serial and logs probe info if it changed.
            _smp2.probe.OnDataUpdated += probe_OnDataUpdated;

            controlProbeInfoTabSamples.SetDevice(_smp2);
            controlProbeInput1.SetDevice(_smp2);
            controlProbeInput1.OnSensorInputChanged += controlProbeInputTabSamples_OnSensorInputChanged;

            buttonAutozeroBroadbandTabSamples.SetDevice(_smp2);
            buttonAutozeroBroadbandTabSamples.OnAutozeroStatusUpdated += buttonAutozeroBroadbandTabSamples_OnAutozeroStatusUpdated;
        }

        void probe_OnDataUpdated(object obj)
        {
            LogProbeInfo();
        }

        void controlProbeInputTabSamples_OnSensorInputChanged(SensorState sensor_state)
        {
            Log("Sensor input manually set to: " + sensor_state.ToString());
        }

        void buttonAutozeroBroadbandTabSamples_OnAutozeroStatusUpdated(AutozeroStatus autozero)
        {
            Log("Broadband autozero status: " + autozero.ToString());

            // After autozero ends in either off state, the new offsets are read back from the
            // probe and logged in op_OffsetReadComplete.
            if (((autozero == AutozeroStatus.Off) || (autozero == AutozeroStatus.OffWoRangeMessage)))
            {
                _smp2.probe.OffsetRead(op_OffsetReadComplete);
            }
        }

        void op_OffsetReadComplete(object sender, DeviceOperationEventArgs event_args)
        {
            ReplyProbeOffsetRead reply;

            // Both the operation and the typed conversion of its answer to ReplyProbeOffsetRead
            // must succeed.
            if (!(event_args.is_success && event_args.answer.GetTypedResult(out reply)))
            {
                Log("Failed to read new offsets after autozero");
                return;
            }

            // Tabs become semicolons so the reply does not split across the log file's
            // tab-separated columns.
            Log(reply.ToString().Replace("\t", ";"));
        }

        /// <summary>
        /// Returns true only when a line was appended to the file. A line reads like
        /// "14:03:07.125&lt;tab&gt;Sensor input manually set to: ..."; AppendAllText creates the
        /// file if it is missing.
        /// </summary>
        bool Log(string trace)
        {
            DebugUtils.Trace("Smp2SampleView: " + trace);
            bool did_log = false;

            if (!string.IsNullOrEmpty(_log_path))
            {
                File.AppendAllText(_log_path, DateTime.Now.ToString("HH:mm:ss.fff") + "\t" + trace + Environment.NewLine);
                did_log = true;
            }

            return did_log;
        }

        // Logs the probe info to the log file when the serial differs from the last logged one
        void LogProbeInfo()
        {
            if (_last_logged_probe_serial != _smp2.probe.serial)
            {
                bool logged;

                // With an invalid serial a placeholder line is logged, and that serial still
                // counts as logged if the write happened.
                if (!_smp2.probe.serial_is_valid)
                {
                    logged = Log("Probe: no probe or invalid serial number");
                }
                else {
                    logged = Log(String.Format("Probe {0} - Serial #{1} version {2} class {3}", _smp2.probe.definition.commercial_name, _smp2.probe.serial, _smp2.probe.definition.p_version, _smp2.probe.definition.p_class));
                }

                // Mark as logged so we won't log the same serial again
                if (logged) { _last_logged_probe_serial = _smp2.probe.serial; }
            }
        }

        // Dynamically adapt the control size when the control becomes visible for the first time.
        void OnShownSubscribeToParentResizing(object sender, EventArgs e)
        {
            // Removing itself first keeps Parent.Resize from being hooked more than once; Parent
            // must be set by the first visibility change.
            VisibleChanged -= OnShownSubscribeToParentResizing;
            Parent.Resize += OnResize;
        }

        /// <summary>
        /// The user is resizing the window. Resize the controls and perform autolayout.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnResize(object sender, EventArgs e)
        {
            GuiUtils.CallMethodThatUpdatesControlUI(this, GUI_SetControlSizesAndLocations);
        }

        // Fit controls to the current UserControl size
        void GUI_SetControlSizesAndLocations()
        {
            // Example: the clear-chart link at y 166, 13 px high, ends at 179, so the graph top is
            // 184; with a 613 px client height the graph gets 429 px.
            probeSampleGraph1.Top = this.linkLabelClearChart.Bottom + 5;
            // The graph fills this control's height below its top edge.
            probeSampleGraph1.Height = this.ClientSize.Height - probeSampleGraph1.Top;
        }

        void OnSampleDataUpdated(ProbeCalibData sample)
        {
            // Sampling counts only when the link is connected and the probe's info and serial are
            // both valid; otherwise the graph is cleared and an empty sample is shown.
            bool is_device_sampling = _smp2.comms.is_connected && _smp2.probe.info_is_valid && _smp2.probe.serial_is_valid;

            if (is_device_sampling)
            {
                // Convert string container to V because it can be mixed mV/V/uV
                sample.voltages_field.ConvertToUnit(Voltage.Unit.V);

                // Log sample to file if enabled
                Log(String.Format(
                    "\t{0}\tT:\t{1}\tFx:\t{2}\tFy:\t{3}\tFz:\t{4}\t{5}\tVx:\t{6}\tVy:\t{7}\tVz:\t{8}\tGain:\t{9}\tT_A:\t{10}\tT_B:\t{11}"
                    , sample.field.unit            // 0
                    , sample.field.total.ToString("0.0000")              // 1
                    , sample.field.x.ToString("0.0000") // 2
                    , sample.field.y.ToString("0.0000") // 3
                    , sample.field.z.ToString("0.0000") // 4
                    , sample.voltages_field.unit // 5
                    , sample.voltages_field.x.value.ToString("0.0000") // 6
                    , sample.voltages_field.y.value.ToString("0.0000") // 7
                    , sample.voltages_field.z.value.ToString("0.0000") // 8
                    , sample.gain_info.level        // 9
                    , sample.temperatures.Count > 0 ? sample.temperatures[0].value.ToString("0.000") : "0"   // 10 Temperature A
                    , sample.temperatures.Count > 1 ? sample.temperatures[1].value.ToString("0.000") : "0"   // 11 Temperature B
                    ));

                // Append new data to graph
                probeSampleGraph1.AddSample(sample);

                // Update sample control
                probeSampleControlProbeData.SetSample(sample);
            }
            else
            {
                // Clear the graph if no data is being displayed
                probeSampleGraph1.Clear();

                // Clear out the displayed probe data if no sample is being received (e.g. no probe)
                probeSampleControlProbeData.SetSample(new ProbeSample());
            }

            // Update the gain group
            probeGainViewControl1.SetValues(sample.gain_info);

            // Enable or disable controls
            GuiUtils.SetControlEnabledState(probeSampleControlProbeData, is_device_sampling);
            // The power rail group is enabled only while sampling on firmware newer than 0.21.2.
            GuiUtils.SetControlEnabledState(groupBoxMeasurePower, is_device_sampling && (_smp2.system.fw_version > new FwVersionNumber(0, 21, 2)));

            // Update the power rail group
            GuiUtils.SetText(textBoxMeasurePowerMinus, sample.power_minus.ToString());
            // Both boxes get their text before the unit conversions below, so they show each
            // voltage in the unit it arrived with.
            GuiUtils.SetText(textBoxMeasurePowerPlus, sample.power_plus.ToString());

            _sample_controller.calib_data.power_minus.ConvertToUnit(Voltage.Unit.mV);
            // While sampling, the minus rail box turns red when the reading is above -5 mV, and it
            // is white in every other case.
            if (is_device_sampling && (sample.power_minus > new Voltage(-5d, Voltage.Unit.mV)))
            {
                GuiUtils.SetControlBackcolor(textBoxMeasurePowerMinus, Color.IndianRed);
            }
            else
            {
                GuiUtils.SetControlBackcolor(textBoxMeasurePowerMinus, Color.White);
            }

            // The plus rail reading is put in mV before it is compared with the 5 mV threshold.
            sample.power_plus.ConvertToUnit(Voltage.Unit.mV);
            // While sampling, the plus rail box turns red when the reading is below 5 mV.
            if (is_device_sampling && (sample.power_plus < new Voltage(5d, Voltage.Unit.mV)))
            {
                GuiUtils.SetControlBackcolor(textBoxMeasurePowerPlus, Color.IndianRed);
            }
            else
            {
                GuiUtils.SetControlBackcolor(textBoxMeasurePowerPlus, Color.White);
            }
        }

        void picture3StateButtonMeasure_Click(object sender, EventArgs e)
        {
            // Both the probe and the controller must exist, so clicks before SetDevice are
            // ignored.
            if (_smp2.probe != null && _sample_controller != null)
            {
                // Single measurement (one sample)
                _smp2.probe.UpdateInfo(null);
                // A click reloads the data once. If the button is not left pressed, retrieval is
                // stopped, which also ends continuous sampling.
                _sample_controller.ReloadData();

                // Always stop the sampling on one mouse clicked (even if already stopped)
                if(!picture3StateButtonMeasure.is_pressed)
                    _sample_controller.StopDataRetrieval();
            }
        }

        void picture3StateButtonMeasure_DoubleClick(object sender, EventArgs e)
        {
            if (_smp2.probe != null && _sample_controller != null)
            {
                // Continuous measurements
                if (picture3StateButtonMeasure.is_pressed)
                {
                    _smp2.probe.UpdateInfo(null);
                    // A double click that leaves the button pressed refreshes the probe info and
                    // starts continuous retrieval. Otherwise retrieval is stopped.
                    _sample_controller.StartDataRetrieval();
                }
                else
                {
                    _sample_controller.StopDataRetrieval();
                }
            }
        }

        // Empty the charts
        private void linkLabelClearChart_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            probeSampleGraph1.Clear();
        }

        // Prepare a log file
        private void linkLabelLogDataToFile_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Default file name
            saveFileDialogLogEvent.FileName = DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_smp2_samples.txt";

            // The dialog does not prompt before overwriting, and Log appends, so choosing an
            // existing file adds lines to it.
            if (saveFileDialogLogEvent.ShowDialog() == DialogResult.OK)
            {
                _log_path = saveFileDialogLogEvent.FileName;
                LogProbeInfo();
            }

            // Cancelling keeps any earlier path, so the Open log link stays enabled once a path
            // has been set.
            GuiUtils.SetControlEnabledState(linkLabelOpenLog, !String.IsNullOrEmpty(_log_path));
        }

        private void linkLabelOpenLog_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (!String.IsNullOrEmpty(_log_path))
            {
                string quoted_path = "\"" + _log_path + "\"";

                try
                {
                    // If starting Notepad++ throws, the log opens in Notepad instead; the path is
                    // quoted so spaces survive.
                    System.Diagnostics.Process.Start(@"notepad++.exe", quoted_path);
                }
                catch
                {
                    System.Diagnostics.Process.Start(@"notepad.exe", quoted_path);
                }
            }
        }
    }
}
