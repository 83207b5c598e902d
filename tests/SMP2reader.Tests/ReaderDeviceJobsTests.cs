/*
 * UI tests that drive the Smp2Reader main form against a meter reached over a loopback TCP port.
 * They cover connection loss and reconnection, the device tab, measurement download and charting,
 * download cancel and erase, snapshots, logging and the form's own start-up. ReaderForm reaches
 * private fields and handlers by name through reflection and opens forms without their Shown and
 * closing handlers. It pumps the UI message loop until a condition holds and answers modal windows
 * from a timer. Several tests first seed the meter with DeviceOperation commands, then call the
 * form's handlers and compare the controls with what the meter reports.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using ProbeSpecs;
using Smp;
using Smp2Commands;
using Smp2Controls;
using SMP2_reader;
using Xunit;
using AppSettings = SMP2_reader.Properties.Settings;
using AppResources = SMP2_reader.Properties.Resources;

namespace SMP2reader.Tests
{
    /// <summary>Form plumbing shared by the device-job tests: reflection on the main form and a UI pump.</summary>
    internal static class ReaderForm
    {
        /// <summary>
        /// Instance members of any visibility; static fields or methods are not found with these
        /// flags.
        /// </summary>
        private const BindingFlags ANY = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        /// <summary>
        /// Every form Open makes, kept until the owning test class's Dispose calls CloseAll.
        /// </summary>
        private static readonly List<Form> _open = new List<Form>();

        /// <summary>Disposes the forms Open made: left to the finalizer, Mono's X11 layer fails at unload.</summary>
        public static void CloseAll()
        {
            foreach (Form form in _open) form.Dispose();
            _open.Clear();
        }

        /// <summary>
        /// Lookups are by name only: a wrong name yields a null FieldInfo or MethodInfo and a
        /// NullReferenceException, and an overloaded method name makes GetMethod throw
        /// AmbiguousMatchException.
        /// </summary>
        public static T Get<T>(object o, string name) { return (T)o.GetType().GetField(name, ANY).GetValue(o); }
        public static void Set(object o, string name, object value) { o.GetType().GetField(name, ANY).SetValue(o, value); }
        public static object Call(object o, string name, params object[] args) { return o.GetType().GetMethod(name, ANY).Invoke(o, args); }

        /// <summary>Starts an asynchronous call and waits for the argument its callback gets.</summary>
        public static T Await<T>(Action<Action<T>> start) where T : class
        {
            // The callback may run on another thread; the wait on the event orders its write of
            // got before the read here, and after 30 s the test fails with "no callback".
            T got = null;
            var done = new ManualResetEvent(false);
            start(value => { got = value; done.Set(); });
            Assert.True(done.WaitOne(30000), "no callback");
            return got;
        }

        /// <summary>Runs the UI thread's messages until condition holds.</summary>
        public static void Pump(Func<bool> condition, int timeout_msec, string what)
        {
            // The condition is tested before any pumping, so a condition that already holds
            // returns at once. Otherwise each round runs the queued messages and sleeps 50 ms, and
            // the test fails with what once the timeout passes. It must run on the thread that
            // owns the controls the condition reads.
            var sw = Stopwatch.StartNew();
            while (!condition()) {
                Assert.True(sw.ElapsedMilliseconds < timeout_msec, what);
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        /// <summary>The main form on a connected SMP2, shown and prepared as Main_Shown prepares it (lists,
        /// hidden tabs) but without its start-up loads; no registration offer and no live polling.</summary>
        public static Smp2Reader Open(SMP2 smp, string local_dir)
        {
            // Settings are process-wide, so every form open at once sees the folder of the most
            // recent Open.
            AppSettings.Default.localPath = local_dir;
            var form = new Smp2Reader(smp);
            // These fields are set by hand because Main_Shown, which is unhooked below, is not run
            // for this form.
            Set(form, "_my_hidden_tabs", new List<Control>());
            Set(form, "_registrationAlreadyAskInSession", true);
            Set(form, "_closing_form", true);
            // A delegate built on the same instance and method compares equal to the one the form
            // subscribed, so -= removes it, and Show then skips the start-up loads.
            form.Shown -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), form, "Main_Shown");
            // Removed the same way, so closing or disposing the form shows no pop-up.
            form.FormClosing -= (FormClosingEventHandler)Delegate.CreateDelegate(typeof(FormClosingEventHandler), form, "OnFormClosingPopUp");
            // ReaderForm.CloseAll disposes it at the end of each test.
            form.Show();                                              // shown, so Visible answers as on screen
            _open.Add(form);
            Call(form, "GUI_ListViewSnapshotsInit");
            Call(form, "GUI_ListViewMeasurementInit");
            return form;
        }

        /// <summary>Answers every modal window (message box, folder dialog) with the given results in turn, then OK,
        /// and keeps their captions.</summary>
        public sealed class Answerer : IDisposable
        {
            /// <summary>
            /// Filled on the UI thread each time a modal window is answered; tests count entries to
            /// know how many windows appeared.
            /// </summary>
            public readonly List<string> captions = new List<string>();
            private readonly Queue<DialogResult> _answers;
            /// <summary>
            /// A WinForms timer ticks on the UI thread whenever messages are pumped, including
            /// inside a modal window's own loop, so it can close windows that block the test's
            /// call.
            /// </summary>
            private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 100 };

            public Answerer(params DialogResult[] answers)
            {
                _answers = new Queue<DialogResult>(answers);
                _timer.Tick += (s, e) => {
                    // ToList takes a snapshot first, because setting DialogResult closes the form
                    // and changes Application.OpenForms during the loop.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) {
                        captions.Add(f.Text);
                        // Answers are used in the order given; once the queue is empty every
                        // further window gets OK.
                        f.DialogResult = _answers.Count > 0 ? _answers.Dequeue() : DialogResult.OK;
                    }
                };
                _timer.Start();
            }

            public void Dispose() { _timer.Dispose(); }
        }
    }

    /// <summary>
    /// Issue 11 jobs 1, 2, 6 and 8 (connection, device tab, measurements, snapshots) through the main
    /// form's handlers, and issue 8's start-up check, against the meter stand-in (WP10 probe, USB).
    /// </summary>
    public class ReaderDeviceJobsTests : IClassFixture<MeterStandIn>, IDisposable
    {
        /// <summary>
        /// IClassFixture shares one meter across this class's tests, so measurements and snapshots
        /// pile up; each test uses its own names and finds rows by them.
        /// </summary>
        private readonly MeterStandIn _meter;
        private SMP2 smp { get { return _meter.smp; } }

        public ReaderDeviceJobsTests(MeterStandIn meter)
        {
            _meter = meter;
            // Every test waits up to 20 s for system and probe info before it starts.
            ControlsTests.WaitFor(() => smp.system.info_is_valid && smp.probe.info_is_valid, 20000, "no device info");
        }

        public void Dispose() { ReaderForm.CloseAll(); }

        private DataTable Measures()
        {
            // The first callback carries the table; the second handler is ignored, and 5000 is
            // passed on to GetMeasures.
            return ReaderForm.Await<BackGroundDataGotEventArgs>(cb => smp.user_data.GetMeasures((s, e) => cb(e), (s, e) => { }, 5000)).result_DataTable;
        }

        /// <summary>
        /// Logs a measurement of the given name for the given seconds and returns its id from the
        /// meter's list; Single throws if the name is already present, so names must not repeat
        /// within the fixture.
        /// </summary>
        private int Log(string name, int seconds, bool spectrum = false)
        {
            // Spectrum logs switch the probe to frequency data and back to temporal after
            // stopping, so later logs stay temporal.
            if (spectrum) smp.probe.SetDataTypeBlocking(Probes.DataType.FREQUENTIAL);
            new DeviceOperation(new CommandMeasureStop(3000), smp.comms).RunBlocking();     // a log left running refuses a start
            // On failure the meter's output is shown as the message.
            Assert.True(new DeviceOperation(new CommandMeasureStart(10000, name), smp.comms).RunBlocking().is_success, _meter.output);
            Thread.Sleep(seconds * 1000);
            new DeviceOperation(new CommandMeasureStop(3000), smp.comms).RunBlocking();
            if (spectrum) smp.probe.SetDataTypeBlocking(Probes.DataType.TEMPORAL);
            return Convert.ToInt32(Measures().Rows.Cast<DataRow>().Single(r => (string)r["name"] == name)["id"]);
        }

        private static void LoadList(Smp2Reader form)
        {
            // Waits until the list is enabled and its first item has a Tag, so Row and Open can
            // read the items' measurement ids.
            ReaderForm.Call(form, "ReloadMeasurementsBlocking");
            ListView list = ReaderForm.Get<ListView>(form, "listViewMeasurement");
            ReaderForm.Pump(() => list.Enabled && list.Items.Count > 0 && list.Items[0].Tag != null, 20000, "measurements not listed");
        }

        private static int Row(Smp2Reader form, int id)
        {
            // Single throws unless exactly one listed item carries the id; the result is the
            // display index listViewMeasurementSelectLine expects.
            return ReaderForm.Get<ListView>(form, "listViewMeasurement").Items.Cast<ListViewItem>().Single(i => infoListViewMeasurement.getMeasId(i) == id).Index;
        }

        /// <summary>Opens a listed measurement as a click does and waits until its samples are shown.</summary>
        private static DataGridView Open(Smp2Reader form, int id)
        {
            // The progress flag, a filled grid and the bar at 100 are all awaited, since the grid
            // may hold rows before the download has ended.
            ReaderForm.Call(form, "listViewMeasurementSelectLine", Row(form, id));
            var grid = ReaderForm.Get<DataGridView>(form, "GridViewSamples");
            ReaderForm.Pump(() => !ReaderForm.Get<bool>(form, "_MeasurementDownloadInProgress") && grid.RowCount > 0
                && ReaderForm.Get<ToolStripProgressBar>(form, "toolStripProgressBarDownload").Value == 100, 30000, "samples not shown");
            return grid;
        }

        [Theory]
        [InlineData("1FC9:807B")]               // USB
        [InlineData("0403:7BC8")]               // fiber: a loss shows only on a failed exchange
        public void Connection_DropsWhenTheMeterLeaves_AndComesBackByItself(string vid_pid)
        {
            // The test runs its own meter process on a free port and data folder, apart from the
            // shared fixture, so it can kill and restart it.
            int port = TestPorts.Free();
            string root = Path.Combine(Path.GetTempPath(), "smp2job1_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            // The device program is located relative to the test assembly's folder and run with
            // dotnet.
            string dll = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(GetType().Assembly.CodeBase).LocalPath),
                "../../../../../stubs/Smp2Device/bin/Debug/net10.0/Smp2Device.dll"));
            // A factory, so the same program can start again on the same port and data folder
            // after the kill below.
            Func<Process> meter = () => Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --port " + port + " --data \"" + root + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true });
            Process device = meter();
            SMP2 own = null;
            bool done = false;
            // The previous value is kept to be put back both right after construction and in
            // finally.
            string bus = Environment.GetEnvironmentVariable("USB_VIRTUAL_COM_PORTS");
            try {
                // Polls until the process accepts TCP connections on the port, for up to 30 s.
                ControlsTests.WaitFor(() => { using (var c = new TcpClient()) { try { c.Connect(IPAddress.Loopback, port); return true; } catch (SocketException) { return false; } } },
                    30000, "stand-in did not start");
                // Maps the given VID:PID to the loopback endpoint only while this SMP2 is built;
                // reconnection later happens with the variable restored, so the test relies on the
                // mapping read at construction.
                Environment.SetEnvironmentVariable("USB_VIRTUAL_COM_PORTS", vid_pid + "=127.0.0.1:" + port);
                own = new SMP2(root);
                Environment.SetEnvironmentVariable("USB_VIRTUAL_COM_PORTS", bus);
                Smp2Reader form = ReaderForm.Open(own, root);
                // Connection changes reach the form only through this hook.
                own.comms.OnConnectionStateChanged += (s, e) => ReaderForm.Call(form, "my_smp2_ConnectionStateChanged", s, e);
                var status = ReaderForm.Get<ToolStripStatusLabel>(form, "toolStripStatusLabelGeneral");
                // The connected text includes the endpoint; the lost text uses the
                // device_not_connected resource.
                string connected = string.Format(AppResources.device_connected, AppSettings.Default.SMP2) + " (127.0.0.1:" + port + ")";
                string gone = string.Format(AppResources.device_not_connected, AppSettings.Default.SMP2);
                // A background thread pings every 300 ms until finally sets done. For the second
                // VID:PID a loss shows only on a failed exchange, so this traffic is what reveals
                // it.
                var traffic = new Thread(() => { while (!done) { own.comms.AnswersPing(); Thread.Sleep(300); } }) { IsBackground = true };
                // With no answers given, every modal window is closed with OK.
                using (new ReaderForm.Answerer()) {                     // "no measurements on the device"
                    ReaderForm.Pump(() => own.comms.is_connected, 15000, "not connected");
                    // Called once by hand after the link is up, so the status shows the connected
                    // text.
                    ReaderForm.Call(form, "HandleDeviceConnectionStatusChange");
                    ReaderForm.Pump(() => status.Text == connected, 10000, "status: " + status.Text);
                    traffic.Start();

                    // WaitForExit makes sure the port is closed before the loss is awaited.
                    device.Kill();
                    device.WaitForExit();
                    ReaderForm.Pump(() => !own.comms.is_connected && status.Text == gone, 30000, "loss not shown: " + status.Text);
                    // The restarted process uses the same port and data folder; up to 90 s is
                    // allowed for the reader to reconnect by itself.
                    device = meter();
                    ReaderForm.Pump(() => own.comms.is_connected && status.Text == connected, 90000, "no reconnection: " + status.Text);
                }
                // Only the second VID:PID is expected to count as a fiber link.
                Assert.Equal(vid_pid == "0403:7BC8", own.comms.is_connected_fiber);
            } finally {
                done = true;
                Environment.SetEnvironmentVariable("USB_VIRTUAL_COM_PORTS", bus);
                if (own != null) own.comms.Disable();
                // Kill throws InvalidOperationException when the process has already exited, which
                // is tolerated here, and an IOException while deleting the folder is tolerated as
                // well.
                try { device.Kill(); device.WaitForExit(5000); } catch (InvalidOperationException) { }
                try { Directory.Delete(root, true); } catch (IOException) { }
            }
        }

        [Fact]
        public void DeviceTab_ShowsTheMeter_AndSyncSetsItsClockToThePc()
        {
            // Logs first so the meter has at least one measurement for the count box.
            Log("infojob", 2);
            Smp2Reader form = ReaderForm.Open(smp, _meter.local_dir);
            ControlsTests.WaitFor(() => smp.expansion_400k.data_is_valid && smp.battery.getChargePercentage() >= 0, 10000, "no board/battery info");
            ReaderForm.Call(form, "refreshInfoSystem");
            ReaderForm.Call(form, "refreshInfoExpansion");
            ReaderForm.Call(form, "UpdateMainBatteryIndicator");
            LoadList(form);
            Func<string, string> text = name => ReaderForm.Get<TextBox>(form, name).Text;
            // The serial and firmware version are the values the fixture's meter reports.
            Assert.Equal("23SM0042", text("textBoxFactoryDevSerial"));
            Assert.Equal("1.73.0", text("textBoxFactoryFirmVersion"));
            Assert.Equal(smp.expansion_400k.version.ToString(), text("textBoxFactoryFirmExpVersion"));
            Assert.Equal(smp.battery.getChargePercentage(), ReaderForm.Get<BatteryIndicator.Indicator>(form, "indicatorBattery").Value);
            Assert.Equal(Measures().Rows.Count.ToString(), text("textBoxMeasurements"));
            // Sizes are formatted with the same provider and "fs" format the tab uses, so the
            // texts compare exactly.
            Func<long, string> size = bytes => string.Format(new FileSystem.FileSizeFormatProvider(), "{0:fs}", bytes);
            // The handler is called directly with a null argument, then the UI is pumped until all
            // three boxes match the meter's disk figures.
            ReaderForm.Call(form, "disk_OnDataUpdated", (object)null);                           // the disk boxes follow the disk
            ReaderForm.Pump(() => text("textBoxDiskTotal") == size(smp.disk.total_bytes) && text("textBoxDiskFree") == size(smp.disk.free_bytes)
                && text("textBoxDiskUsed") == size(smp.disk.used_bytes) && smp.disk.total_bytes > 0, 5000, "disk: " + text("textBoxDiskTotal"));
            Series pie = ReaderForm.Get<Chart>(form, "chartDiskUse").Series[0];
            ReaderForm.Call(form, "database_OnDataUpdated", (object)null);                       // the pie follows the database
            // The second point of the pie, index 1, must equal the sample count shown.
            ReaderForm.Pump(() => int.Parse(text("textBoxSamples")) == pie.Points[1].YValues[0], 5000, "pie");   // "Used" of 1,000,000

            // The meter's clock is wrong; the tab shows it, and sync sets it to the PC's time.
            Assert.True(new DeviceOperation(new CommandSetTime(new DateTime(2024, 1, 2, 3, 4, 5), 5000), smp.comms).RunBlocking().is_success);
            var clock = ReaderForm.Get<GuiControls.ClockTextBox>(form, "clockTextBoxFactoryDateTime");
            Func<DateTime> shown = () => DateTime.Parse(clock.Text, CultureInfo.InvariantCulture);
            // GetConfigInfo completes asynchronously; info_is_valid signals the new reading before
            // the tab is refreshed.
            smp.config.GetConfigInfo();
            ReaderForm.Pump(() => smp.config.info_is_valid, 10000, "no config");
            ReaderForm.Call(form, "refreshInfoConfig");
            // Only the date part is checked, since the meter's clock has run on since it was set.
            ReaderForm.Pump(() => clock.Text.StartsWith("2024-01-02"), 5000, "clock: " + clock.Text);

            ReaderForm.Call(form, "buttonFactorySyncDate_Click", null, EventArgs.Empty);
            // Waiting for the button to be enabled again and for fresh config shows the sync has
            // finished.
            ReaderForm.Pump(() => smp.config.info_is_valid && ReaderForm.Get<Button>(form, "buttonFactorySyncDate").Enabled, 10000, "no sync");
            ReaderForm.Call(form, "refreshInfoConfig");
            // Both the shown clock and the meter's own time must be within 3 s of the PC's local
            // time.
            ReaderForm.Pump(() => Math.Abs((shown() - DateTime.Now).TotalSeconds) < 3, 5000, "clock: " + clock.Text);
            ReplyGetTime time;
            Assert.True(new DeviceOperation(new CommandGetTime(3000), smp.comms).RunBlocking().answer.GetTypedResult(out time));
            Assert.True(Math.Abs((DateTime.Parse(time.local_time, CultureInfo.InvariantCulture) - DateTime.Now).TotalSeconds) < 3, "meter clock " + time.local_time);
        }

        [Fact]
        public void Measurements_OpenOne_BrowseItsChart_CancelADownload_EraseOne()
        {
            // Six seconds of logging gives at least the five samples the browsing steps below
            // need.
            int id = Log("listjob", 6);
            int fft = Log("fftjob", 2, true);
            Smp2Reader form = ReaderForm.Open(smp, _meter.local_dir);
            LoadList(form);
            DataGridView grid = Open(form, id);
            Chart chart = ReaderForm.Get<Chart>(form, "chart1");
            // Column 2 holds the sample values and column 1 their times.
            var t = grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToDouble(r.Cells[2].Value)).ToList();
            Assert.True(t.Count >= 5, t.Count + " samples");
            // The chart's "t" series has one point per grid row.
            Assert.Equal(t.Count, chart.Series["t"].Points.Count);
            // The statistics the header shows are those of the downloaded samples (the meter kept none).
            var info = ReaderForm.Get<infoListViewMeasurement>(form, "_ItemMeasureSelectedTag");
            // Min and max are compared to 9 decimal places against the downloaded samples.
            Assert.Equal(t.Min(), info.min, 9);
            Assert.Equal(t.Max(), info.max, 9);

            // A grid row moves the chart cursor to its time; a drag zooms, Reset zoom undoes it.
            grid.ClearSelection();
            // Selecting a row moves the chart cursor to that row's time, compared as an OLE
            // Automation date.
            grid.Rows[2].Selected = true;
            Assert.Equal(((DateTime)grid.Rows[2].Cells[1].Value).ToOADate(), chart.ChartAreas[0].CursorX.Position, 6);
            // Rendering to an unused stream lays the chart out, so ValueToPixelPosition returns
            // real pixel positions.
            chart.SaveImage(new MemoryStream(), ChartImageFormat.Bmp);                       // lays the plot out
            // A click on a drawn point (the chart's HitTest) moves the cursor and the grid row to it.
            DataPoint p4 = chart.Series["t"].Points[4];
            // OnMouseDown and OnMouseUp are protected members of Control, so reflection on
            // typeof(Control) is used to send a click at point 4's pixel.
            foreach (string step in new[] { "OnMouseDown", "OnMouseUp" })
                typeof(Control).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.Left, 1,
                    (int)chart.ChartAreas[0].AxisX.ValueToPixelPosition(p4.XValue), (int)chart.ChartAreas[0].AxisY.ValueToPixelPosition(p4.YValues[0]), 0) });
            Assert.Equal(p4.XValue, chart.ChartAreas[0].CursorX.Position, 6);
            Assert.True(grid.Rows[4].Selected);
            // A drag from point 1's x to point 3's x at the height of the mean value must leave
            // the X axis zoomed.
            int x0 = (int)chart.ChartAreas[0].AxisX.ValueToPixelPosition(chart.Series["t"].Points[1].XValue);
            int x1 = (int)chart.ChartAreas[0].AxisX.ValueToPixelPosition(chart.Series["t"].Points[3].XValue);
            int y = (int)chart.ChartAreas[0].AxisY.ValueToPixelPosition(t.Average());
            foreach (var step in new[] { Tuple.Create("OnMouseDown", x0), Tuple.Create("OnMouseMove", x1), Tuple.Create("OnMouseUp", x1) })
                typeof(Control).GetMethod(step.Item1, BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.Left, 1, step.Item2, y, 0) });
            Assert.True(chart.ChartAreas[0].AxisX.ScaleView.IsZoomed, x0 + "," + x1 + "," + y + " " + chart.ChartAreas[0].CursorX.IsUserSelectionEnabled + " " + chart.Size);
            var reset = ReaderForm.Get<Button>(form, "buttonResetZoom");
            // The Reset zoom button is shown only while zoomed; clicking it unzooms and hides it
            // again.
            Assert.True(reset.Visible);
            ReaderForm.Call(form, "buttonResetZoom_Click", reset, EventArgs.Empty);
            Assert.False(chart.ChartAreas[0].AxisX.ScaleView.IsZoomed || reset.Visible);

            // A spectrum shows the axes checked in the list, and a check shows one more.
            AppSettings.Default.FFTChartTotal = true;
            AppSettings.Default.FFTChartX = AppSettings.Default.FFTChartY = AppSettings.Default.FFTChartZ = false;
            Open(form, fft);
            Assert.True(chart.Series["FFT"].Enabled);
            Assert.False(chart.Series["x"].Enabled || chart.Series["y"].Enabled || chart.Series["z"].Enabled);
            // AxisX.Maximum is the span; the highest bin lies between 90% of the span and the span
            // itself.
            double span = chart.ChartAreas[0].AxisX.Maximum;                                // span and bins, both in Hz
            Assert.InRange(chart.Series["FFT"].Points.Max(p => p.XValue), 0.9 * span, span);
            var axes = ReaderForm.Get<CheckedListBox>(form, "checkedListBoxFFTAxes");
            // Item 1 is the x axis; the handler shows its series and stores the choice in
            // FFTChartX.
            axes.SetItemChecked(1, true);
            ReaderForm.Call(form, "checkedListBoxFFTAxes_SelectedIndexChanged", axes, EventArgs.Empty);
            Assert.True(chart.Series["x"].Enabled && AppSettings.Default.FFTChartX);
            AppSettings.Default.FFTChartX = false;
            // Reopening rebuilds the series from settings, so clearing FFTChartX hides x again.
            DataGridView bins = Open(form, fft);                      // again: Total is still the selected item
            Assert.False(chart.Series["x"].Enabled);
            bins.ClearSelection();
            bins.Rows[3].Selected = true;                             // a bin moves the cursor to its frequency
            // Column 0 of a bin row holds its frequency.
            Assert.Equal(Convert.ToDouble(bins.Rows[3].Cells[0].Value), chart.ChartAreas[0].CursorX.Position);
            // 400 bins span/400 apart, the resolution the click searches in: a click on a spectral line selects its bin.
            Assert.Equal(400, chart.Series["FFT"].Points.Count);
            // k is the strongest bin, skipping bin 0; negated values sort descending and OrderBy
            // is stable, so ties keep the lowest index.
            int k = Enumerable.Range(1, 399).OrderBy(i => -chart.Series["FFT"].Points[i].YValues[0]).First();
            chart.SaveImage(new MemoryStream(), ChartImageFormat.Bmp);
            foreach (string step in new[] { "OnMouseDown", "OnMouseUp" })
                typeof(Control).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.Left, 1,
                    (int)Math.Round(chart.ChartAreas[0].AxisX.ValueToPixelPosition(chart.Series["FFT"].Points[k].XValue)), (int)chart.ChartAreas[0].AxisY.ValueToPixelPosition(chart.Series["FFT"].Points[k].YValues[0]), 0) });
            Assert.True(bins.Rows[k].Selected, "bin " + k);

            // Cancel, clicked (and confirmed) as the Cancel button shows with the first page: no page is
            // asked for after it, so the first page's row alone stays.
            Smp2Reader other = ReaderForm.Open(smp, _meter.local_dir);
            LoadList(other);
            FieldInfo page = typeof(Database).GetField("limit_rows_measures", BindingFlags.Instance | BindingFlags.NonPublic);
            object rows = page.GetValue(smp.user_data);
            // The private page size is forced to one row, so the first page holds exactly one
            // sample; finally restores the original value.
            page.SetValue(smp.user_data, 1);
            var cancel = ReaderForm.Get<Button>(other, "buttonCancelDownload");
            // Clicks Cancel the moment it becomes visible; the Answerer confirms with OK.
            cancel.VisibleChanged += (s, e) => { if (cancel.Visible) ReaderForm.Call(other, "buttonCancelDownload_Click", cancel, EventArgs.Empty); };
            try {
                using (new ReaderForm.Answerer(DialogResult.OK)) {
                    ReaderForm.Call(other, "listViewMeasurementSelectLine", Row(other, id));
                    ReaderForm.Pump(() => !ReaderForm.Get<bool>(other, "_MeasurementDownloadInProgress"), 10000, "download not ended");
                }
                // One second of waiting and a pump let any late page arrive before the row count
                // is checked.
                Thread.Sleep(1000);
                Application.DoEvents();
                Assert.Equal(1, ReaderForm.Get<DataGridView>(other, "GridViewSamples").RowCount);
                Assert.False(cancel.Visible);
            } finally {
                page.SetValue(smp.user_data, rows);
            }

            // Erase the checked row, after Yes; the meter no longer has it.
            ReaderForm.Get<ListView>(form, "listViewMeasurement").Items[Row(form, id)].Checked = true;
            // Answers Yes to the confirmation; two captions show both the confirmation and the
            // message after it have appeared.
            using (var answers = new ReaderForm.Answerer(DialogResult.Yes)) {
                ReaderForm.Call(form, "buttonEraseMeasurment_Click", null, EventArgs.Empty);
                ReaderForm.Pump(() => answers.captions.Count >= 2, 10000, "no erase messages");
            }
            Assert.DoesNotContain(Measures().Rows.Cast<DataRow>(), r => Convert.ToInt32(r["id"]) == id);
        }

        [Fact]
        public void Snapshots_ViewUpright_GoToItsMeasurement_SaveAndErase()
        {
            // Stops any running log first so the start succeeds.
            new DeviceOperation(new CommandMeasureStop(3000), smp.comms).RunBlocking();
            Assert.True(new DeviceOperation(new CommandMeasureStart(10000, "snapjob"), smp.comms).RunBlocking().is_success, _meter.output);
            Thread.Sleep(2500);
            // One screenshot is taken while logging and one after stopping, giving one snapshot
            // tied to a sample and one whose sample_id is "0".
            smp.keyboard.SendKey(Keyboard.Key.REMOTE_COMMAND_SCREENSHOT);
            Thread.Sleep(1500);
            new DeviceOperation(new CommandMeasureStop(3000), smp.comms).RunBlocking();
            smp.keyboard.SendKey(Keyboard.Key.REMOTE_COMMAND_SCREENSHOT);
            int id = Convert.ToInt32(Measures().Rows.Cast<DataRow>().Single(r => (string)r["name"] == "snapjob")["id"]);

            Smp2Reader form = ReaderForm.Open(smp, _meter.local_dir);
            LoadList(form);
            var list = ReaderForm.Get<ListView>(form, "listViewSnapshots");
            // The flag makes ReloadSnapshots read the list again from the meter.
            ReaderForm.Set(form, "_screenShotsToBeUpdated", true);
            ReaderForm.Call(form, "ReloadSnapshots");
            ReaderForm.Pump(() => list.Items.Count >= 2, 10000, "snapshots not listed");
            // Reads a cell by column key, so the tests do not depend on column order.
            Func<ListViewItem, string, string> cell = (item, key) => item.SubItems[list.Columns.IndexOfKey(key)].Text;
            ListViewItem linked = list.Items.Cast<ListViewItem>().First(i => cell(i, "sample_id") != "0");
            ListViewItem alone = list.Items.Cast<ListViewItem>().First(i => cell(i, "sample_id") == "0");

            // View: the meter's BGR, sideways file is shown upright, in its colours (red header while logging).
            ReaderForm.Set(form, "_lineSnapshotsSelected", linked.Index);
            ReaderForm.Call(form, "pictureBoxScreenshotsShowPicture");
            var picture = ReaderForm.Get<PictureBox>(form, "pictureBoxScreenshots");
            ReaderForm.Pump(() => !string.IsNullOrEmpty(picture.ImageLocation) && File.Exists(picture.ImageLocation), 20000, "picture not shown");
            using (var shown = new Bitmap(picture.ImageLocation)) {
                // The shown file is 272 by 480, holds PNG data, and its corner pixel has the
                // header colour.
                Assert.Equal(new Size(272, 480), shown.Size);
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Png.Guid, shown.RawFormat.Guid);          // a .png file holds PNG data
                Assert.Equal(Color.FromArgb(200, 24, 24).ToArgb(), shown.GetPixel(0, 0).ToArgb());
            }

            // Go to measurement opens the measurement holding the snapshot's sample; a list that is
            // still loading (its "Loading ..." lines) matches nothing.
            DataGotEventArgs owner = ReaderForm.Await<DataGotEventArgs>(cb => smp.user_data.GetMeasurementIdFromSampleId(cell(linked, "sample_id"), (s, e) => cb(e)));
            Assert.Equal(id.ToString(), owner.result_string);
            // The first call runs while the list is in its loading state and must open nothing;
            // after LoadList the same answer opens the measurement.
            ReaderForm.Call(form, "GUI_ListViewMeasurementLoading");
            ReaderForm.Call(form, "OnQueryMeasureIdComplete", null, owner);
            LoadList(form);
            ReaderForm.Call(form, "OnQueryMeasureIdComplete", null, owner);
            ReaderForm.Pump(() => ReaderForm.Get<ListViewItem>(form, "_ItemMeasureSelected") != null
                && infoListViewMeasurement.getMeasId(ReaderForm.Get<ListViewItem>(form, "_ItemMeasureSelected")) == id
                && ReaderForm.Get<DataGridView>(form, "GridViewSamples").RowCount > 0, 20000, "measurement not opened");
            // Opening it switches to the first tab.
            Assert.Equal(0, ReaderForm.Get<TabControl>(form, "tabControlMain").SelectedIndex);

            // Save the checked ones into the chosen folder; erase the other from the meter.
            string folder = Path.Combine(_meter.local_dir, "saved");
            Directory.CreateDirectory(folder);
            // The dialog's path is preset, so the OK answer keeps this folder.
            ReaderForm.Get<FolderBrowserDialog>(form, "folderBrowserDialog").SelectedPath = folder;
            string linked_file = cell(linked, "file_name"), alone_file = cell(alone, "file_name");
            linked.Checked = true;
            using (var answers = new ReaderForm.Answerer(DialogResult.OK)) {
                ReaderForm.Call(form, "buttonSaveSnapshots_Click", null, EventArgs.Empty);
                ReaderForm.Pump(() => answers.captions.Count >= 2, 10000, "not saved");
            }
            // Saved files keep the base name of the meter's file with a .png extension.
            Assert.True(File.Exists(Path.Combine(folder, Path.GetFileNameWithoutExtension(linked_file) + ".png")));
            linked.Checked = false;
            alone.Checked = true;
            using (var answers = new ReaderForm.Answerer(DialogResult.Yes)) {
                ReaderForm.Call(form, "buttonEraseSnapshots_Click", null, EventArgs.Empty);
                ReaderForm.Pump(() => answers.captions.Count >= 2, 10000, "no erase messages");
            }
            // The unchecked, linked snapshot must stay on the meter while the erased one
            // disappears from both the data folder and the list.
            ReaderForm.Pump(() => !File.Exists(Path.Combine(_meter.data_dir, alone_file)) && list.Items.Cast<ListViewItem>().All(i => cell(i, "file_name") != alone_file),
                10000, "snapshot not erased");
            Assert.True(File.Exists(Path.Combine(_meter.data_dir, linked_file)));
        }

        [Fact]
        public void MainForm_StartedAsProgramMainDoes_HasItsTabsMenusAndCharts()
        {
            AppSettings.Default.localPath = _meter.local_dir;
            // The registration flag is turned off, so the form offers no registration while it
            // runs.
            AppSettings.Default.tobeRegistered = false;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The parameterless constructor makes its own SMP2, read back from _smp below to shut
            // its link down.
            var form = new Smp2Reader();
            var tabs = new List<string>();
            var menus = new List<string>();
            string title = null, status = null;
            form.FormClosing -= (FormClosingEventHandler)Delegate.CreateDelegate(typeof(FormClosingEventHandler), form, "OnFormClosingPopUp");
            // Added after the constructor's own Shown handler, so it runs after Main_Shown. A 3 s
            // timer then records the tabs, visible menus, title and status and closes the form.
            form.Shown += (s, e) => {                                // after Main_Shown, which connects and loads
                var check = new System.Windows.Forms.Timer { Interval = 3000 };
                check.Tick += (s2, e2) => {
                    check.Dispose();
                    tabs.AddRange(ReaderForm.Get<TabControl>(form, "tabControlMain").TabPages.Cast<TabPage>().Select(p => p.Name));
                    menus.AddRange(ReaderForm.Get<MenuStrip>(form, "menuStripMain").Items.Cast<ToolStripItem>().Where(i => i.Visible).Select(i => i.Name));
                    title = form.Text;
                    status = ReaderForm.Get<ToolStripStatusLabel>(form, "toolStripStatusLabelGeneral").Text;
                    form.Close();
                };
                check.Start();
            };
            using (new ReaderForm.Answerer())
                Application.Run(form);
            // Disables the link the form opened, so the device is free for later tests.
            ReaderForm.Get<SMP2>(form, "_smp").comms.Disable();

            Assert.Equal(new[] { "tabPageMeasurement", "tabPageSnapshots", "tabPageSMP" }, tabs);     // Live and Control center hidden on USB
            Assert.Equal(new[] { "fileToolStripMenuItem", "toolsToolStripMenuItem", "toolStripMenuItemHelp" }, menus);
            Assert.Contains("SMP2", title);
            Assert.StartsWith(string.Format(AppResources.device_connected, "SMP2"), status);
            Assert.Equal("ChartArea1", ReaderForm.Get<Chart>(form, "chart1").ChartAreas[0].Name);
            Assert.Equal("FFT", ReaderForm.Get<Chart>(form, "chartLive").Series[0].Name);
            Assert.Equal("Series1", ReaderForm.Get<Chart>(form, "chartDiskUse").Series[0].Name);
            Assert.IsType<ButtonAutozeroWphDc>(ReaderForm.Get<object>(form, "button_live_zero"));
        }
    }

    /// <summary>Issue 11 job 5: logging a named measurement and a screenshot from the live tab (WP15 probe: the
    /// zero it needs).</summary>
    public class ReaderLoggingJobTests : IClassFixture<Wp15MeterStandIn>, IDisposable
    {
        private readonly SMP2 smp;

        public ReaderLoggingJobTests(Wp15MeterStandIn meter) { smp = meter.smp; }

        public void Dispose() { ReaderForm.CloseAll(); }

        /// <summary>
        /// Exposes the protected OnClick, so a test can click the zero button as a user does.
        /// </summary>
        private class ZeroButton : ButtonAutozeroWphDc
        {
            public ZeroButton(SMP2 smp) : base(smp) { }
            public void UserClick() { OnClick(EventArgs.Empty); }
        }

        private ReplyMeasureStatus Status()
        {
            ReplyMeasureStatus status;
            Assert.True(new DeviceOperation(new CommandMeasureStatus(3000), smp.comms).RunBlocking().answer.GetTypedResult(out status));
            return status;
        }

        [Fact]
        public void StartLogging_AfterTheZero_LogsTheNamedMeasurement_WithTheScreenshotInIt()
        {
            string local = Path.Combine(Path.GetTempPath(), "smp2job5_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(local);
            Smp2Reader form = ReaderForm.Open(smp, local);
            var zero = new ZeroButton(smp);
            // The form's zero button is replaced with this subclass so the test can click it.
            ReaderForm.Set(form, "button_live_zero", zero);
            // Seeds the form's last measure status with the meter's current one.
            ReaderForm.Set(form, "_answerLastStatus", Status());
            // The WP15 probe must be zeroed before logging; the button first has to report Unknown
            // and be enabled.
            ReaderForm.Pump(() => zero.zero_status == WP15.OffsetStatus.Unknown && zero.Enabled, 10000, "no zero status");
            zero.UserClick();
            ReaderForm.Pump(() => zero.zero_status == WP15.OffsetStatus.Valid, 20000, "zero not done");

            var button = ReaderForm.Get<Button>(form, "buttonStartStopMeasurement");
            ReaderForm.Get<TextBox>(form, "textBoxMeasurementName").Text = "Park 7";
            // The button's Tag records the state: "started" after the first click and "stoped"
            // after the second, matched against the meter's own status.
            ReaderForm.Call(form, "buttonStartStopMeasurement_Click", button, EventArgs.Empty);
            Assert.Equal("started", button.Tag);
            Assert.Equal(AppResources.Stop_logging, button.Text);
            Assert.True(Status().is_logging);
            Thread.Sleep(2500);
            // The screenshot is taken while logging, so it gets a non-zero sample id.
            ReaderForm.Call(form, "buttonMakeSnapshot_Click", null, EventArgs.Empty);
            Thread.Sleep(1500);
            ReaderForm.Call(form, "buttonStartStopMeasurement_Click", button, EventArgs.Empty);
            Assert.Equal("stoped", button.Tag);
            Assert.False(Status().is_logging);

            DataTable measures = ReaderForm.Await<BackGroundDataGotEventArgs>(cb => smp.user_data.GetMeasures((s, e) => cb(e), (s, e) => { }, 5000)).result_DataTable;
            DataTable snapshots = ReaderForm.Await<BackGroundDataGotEventArgs>(cb => smp.user_data.GetSnapshots((s, e) => cb(e), (s, e) => { })).result_DataTable;
            DataRow row = measures.Rows.Cast<DataRow>().Single(r => (string)r["name"] == "Park 7");
            // The most recent snapshot with a sample must belong to the "Park 7" measurement.
            string sample = snapshots.Rows.Cast<DataRow>().Select(r => r["sample_id"].ToString()).Last(s => s != "0");
            string owner = ReaderForm.Await<DataGotEventArgs>(cb => smp.user_data.GetMeasurementIdFromSampleId(sample, (s, e) => cb(e))).result_string;
            Assert.Equal(row["id"].ToString(), owner);
        }
    }
}
