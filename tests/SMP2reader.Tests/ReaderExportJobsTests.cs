/*
 * Checks the reader's Excel exports and its control-centre upload on measurements logged on the
 * shared meter fixture, driving the main form's private members by reflection. LoadForm fills the
 * form's measurement list and downloads each named measurement's samples page by page. Exporter
 * then builds an ExportToExcel from the form's own date formats and the device serial. The first
 * test writes one workbook per measurement, with a map from a separately started maps process, and
 * then one workbook holding all of them after a Summary sheet. The second exports the chart of a
 * spectrum viewer fed with averaged FFTs. The third starts a control-centre process and sends the
 * same measurement first as an unknown device, then as a known one. Each test instance works in
 * its own temporary folder _dir.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ClosedXML.Excel;
using Physics;
using PhysicsControls;
using ProbeSpecs;
using Smp;
using Smp2Commands;
using SMP2_reader;
using Xunit;
using AppSettings = SMP2_reader.Properties.Settings;

namespace SMP2reader.Tests
{
    /// <summary>
    /// The reader's Excel exports and control-centre upload (SMP2_reader) on measurements logged on the meter
    /// stand-in. The main form is built (not shown) and filled through its own list and download methods.
    /// </summary>
    public class ReaderExportJobsTests : IClassFixture<MeterStandIn>
    {
        /// <summary>
        /// Only non-public instance members match, so Call and Field reach the form's private
        /// handlers and fields but never a public or static member of the same name.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// The folder of the test assembly, taken from its CodeBase URI as a local path; the export
        /// template and the sibling service builds are located relative to it.
        /// </summary>
        private static readonly string BinDir = Path.GetDirectoryName(new Uri(typeof(ReaderExportJobsTests).Assembly.CodeBase).LocalPath);
        private readonly MeterStandIn _meter;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder with a
        /// unique name.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "smp2export_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The SMP2 connection belongs to the class fixture, so every test in the class shares it
        /// and the meter's state.
        /// </summary>
        private SMP2 smp { get { return _meter.smp; } }

        public ReaderExportJobsTests(MeterStandIn meter) { _meter = meter; Directory.CreateDirectory(_dir); }

        /// <summary>
        /// GetMethod looks the name up without argument types, so the method must not be overloaded
        /// among private instance methods; the invoked method's return value is passed back boxed.
        /// </summary>
        private static object Call(object o, string method, params object[] args) { return o.GetType().GetMethod(method, Private).Invoke(o, args); }
        private static T Field<T>(object o, string name) { return (T)o.GetType().GetField(name, Private).GetValue(o); }
        /// <summary>
        /// Reads the sub-item in the column keyed "name" of the item's own ListView, so the item
        /// must already sit in a view.
        /// </summary>
        private static string Name(ListViewItem item) { return item.SubItems[item.ListView.Columns.IndexOfKey("name")].Text; }

        /// <summary>
        /// Turns a callback API into a blocking call: start receives a callback that stores the
        /// value and sets the event, and the wait fails the test after 30 s; the value may itself
        /// be null, which callers check.
        /// </summary>
        private static T Await<T>(Action<Action<T>> start) where T : class
        {
            T got = null;
            var done = new ManualResetEvent(false);
            start(value => { got = value; done.Set(); });
            Assert.True(done.WaitOne(30000), "no callback");
            return got;
        }

        /// <summary>Logs a measurement on the meter in the given mode and returns its name.</summary>
        private string Log(Probes.DataType type, int msec)
        {
            // The name comes from the time of day to hundredths, e.g. 14:03:07.25 gives
            // "E14030725"; LoadForm picks items with Single, and each Log sleeps msec before
            // returning, so consecutive calls get distinct names.
            string name = "E" + DateTime.Now.ToString("HHmmssff");
            // The data type is set before the start so the measurement is recorded in that mode.
            smp.probe.SetDataTypeBlocking(type);
            Assert.True(new DeviceOperation(new CommandMeasureStart(10000, name), smp.comms).RunBlocking().is_success, _meter.output);
            // The sleep decides how long the meter records, and so how many samples the
            // measurement holds.
            Thread.Sleep(msec);
            Assert.True(new DeviceOperation(new CommandMeasureStop(3000), smp.comms).RunBlocking().is_success);
            // Later tests and the meter's next measurements expect temporal mode again.
            smp.probe.SetDataTypeBlocking(Probes.DataType.TEMPORAL);
            return name;
        }

        /// <summary>
        /// The main form with the meter's measurement list and the samples of the named measurements
        /// downloaded page by page, as the Measurements tab does; the template is the one shipped with it.
        /// </summary>
        private Smp2Reader LoadForm(out List<ListViewItem> items, params string[] names)
        {
            var form = new Smp2Reader(smp);
            // The exporter reads its template from this setting, pointed at the copy in the test
            // output folder.
            AppSettings.Default.ExportTemplatePath = Path.Combine(BinDir, "template", "Template_SMP2.xlsx");
            Call(form, "GUI_ListViewMeasurementInit");
            // The measurement list comes back through a callback within 5 s, and its DataTable is
            // handed to the same fill method the form uses for its own list.
            Call(form, "GUI_OnMeasuresGotFillView", Await<BackGroundDataGotEventArgs>(cb => smp.user_data.GetMeasures((s, e) => cb(e), (s, e) => { }, 5000)).result_DataTable);
            var view = Field<ListView>(form, "listViewMeasurement");
            // Single requires each requested name to appear exactly once in the form's list.
            items = names.Select(n => view.Items.Cast<ListViewItem>().Single(i => Name(i) == n)).ToList();
            foreach (ListViewItem item in items)
            {
                int id = infoListViewMeasurement.getMeasId(item);
                DataTable page;
                // Paging: the first request uses offset "0", and each next one uses the first
                // column of the previous page's last row, e.g. a page ending at id "100" asks next
                // from "100"; a null table or an empty page ends the loop.
                for (string offset = "0"; (page = Await<DataGotEventArgs>(cb => smp.user_data.GetSamples(id, offset, (s, e) => cb(e))).result_DataTable) != null
                     && page.Rows.Count > 0; offset = (string)page.Rows[page.Rows.Count - 1][0])
                    Call(form, "SamplesTableAddData", page, item.Index, false);
                Assert.True((bool)Call(form, "measurementIsCompletelyDownloaded", item.Index));   // what the export handler requires
            }
            return form;
        }

        private ExportToExcel Exporter(Smp2Reader form)
        {
            // Arguments are the output folder, serial, firmware version text, product name, the
            // form's two date-time formats and false.
            return new ExportToExcel(_dir, smp.system.device_serial, smp.system.fw_version.ToString(), "SMP2",
                Field<string>(form, "_longDateTimeFormat"), Field<string>(form, "_longDateTimeFormatWithMillisecond"), false);
        }

        /// <summary>A measurement sheet: its name in the header, its samples from row 81 under the titles of
        /// row 80, and a chart whose series read that table on the same sheet.</summary>
        private static void AssertMeasurementSheet(string file, IXLWorksheet ws, string name, DataTable samples, bool fft)
        {
            // The measurement name is expected in header cell C10.
            Assert.Equal(name, ws.Cell(10, 3).GetString());
            // Row 80 holds the titles: a "Frequency" column first for an FFT, an "id" column for a
            // temporal measurement.
            Assert.Equal(fft ? "Frequency" : "id", ws.Cell(80, 1).GetString());
            // Column A must end exactly at row 80 plus the sample count, e.g. 50 samples end at
            // row 130, so no sample is lost or repeated.
            Assert.Equal(samples.Rows.Count + 80, ws.Column(1).LastCellUsed().Address.RowNumber);
            // Row 82 is the second sample: its frequency for an FFT, or id 2 for a temporal
            // measurement whose ids count from 1.
            Assert.Equal(fft ? (double)samples.Rows[1]["f"] : 2.0, ws.Cell(82, 1).GetDouble());
            Assert.Equal((double)samples.Rows[0][fft ? "FFT" : "t"], ws.Cell(81, fft ? 2 : 3).GetDouble());
            // Builds the chart's series range, e.g. a temporal sheet "Report" with 50 samples
            // gives '<c:f>'Report'!$B$81:$B$130</c:f>'; column A is the FFT's frequency axis,
            // column B the temporal one.
            string source = "<c:f>'" + ws.Name + "'!$" + (fft ? "A" : "B") + "$81:$" + (fft ? "A" : "B") + "$" + (samples.Rows.Count + 80) + "</c:f>";
            // The xlsx is opened as a zip, and one of the chart XML parts under
            // xl/drawings/charts/ must contain that range.
            using (ZipArchive zip = ZipFile.OpenRead(file))
                Assert.Contains(zip.Entries.Where(e => e.FullName.StartsWith("xl/drawings/charts/")),
                    e => new StreamReader(e.Open()).ReadToEnd().Contains(source));
        }

        /// <summary>The requests the maps stand-in logged, for a failure's message.</summary>
        private static readonly StringBuilder _maps_log = new StringBuilder();

        /// <summary>Starts the maps stand-in on a free loopback port and points GeoLoc at it, as the README's start does.</summary>
        private static Process StartMaps()
        {
            int port = TestPorts.Free();
            // The maps service build is found by a fixed path relative to the test output folder.
            string dll = Path.GetFullPath(Path.Combine(BinDir, "../../../../../stubs/Maps/bin/Debug/net10.0/Maps.dll"));
            Process maps = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --port " + port) { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the process prints its first line, so the port is listening before any
            // export asks for a map.
            Assert.True(maps.StandardOutput.ReadLine().StartsWith("maps service on"));
            Environment.SetEnvironmentVariable("MAPS_SERVICE_URL", "http://127.0.0.1:" + port);
            // A background thread keeps reading the rest of the output so the redirected pipe does
            // not fill, and stores each line for failure messages.
            new Thread(() => { for (string line; (line = maps.StandardOutput.ReadLine()) != null; ) lock (_maps_log) _maps_log.AppendLine(line); }) { IsBackground = true }.Start();
            return maps;
        }

        /// <summary>
        /// Appended to assertion messages so a failure shows what the maps process received.
        /// </summary>
        private static string MapsLog() { lock (_maps_log) return " (the maps stand-in logged: " + _maps_log + ")"; }

        [Fact]
        public void ExportToExcel_WritesOneWorkbookPerMeasurement_AndSeveralIntoOneWithSummary()
        {
            // The temporal measurement records for 3.5 s and the FFT one for 2.5 s.
            string temporal = Log(Probes.DataType.TEMPORAL, 3500), fft = Log(Probes.DataType.FFT, 2500);
            List<ListViewItem> items;
            Smp2Reader form = LoadForm(out items, temporal, fft);
            // The form's sample tables, indexed by list item index as filled in LoadForm.
            List<DataTable> tables = Field<List<DataTable>>(form, "_SamplesTable");
            ((infoListViewMeasurement)items[0].Tag).latitude = 41.3874;      // a GPS position for the first
            ((infoListViewMeasurement)items[0].Tag).longitude = 2.1686;
            // Only the first sample of the temporal table loses its x value, which the later check
            // on y's column relies on.
            tables[items[0].Index].Rows[0]["x"] = DBNull.Value;               // an axis value the meter did not give
            // The single-measurement exports land in _dir, where the loop below finds them by
            // serial and name.
            AppSettings.Default.localPath = _dir;
            AppSettings.Default.exportMapInExcel = true;                      // the Settings dialog's "Insert a map"
            // The maps process runs only for the single-measurement exports; finally kills it and
            // clears the map option, so the combined export below is written without a map.
            using (Process maps = StartMaps())
                try { foreach (ListViewItem item in items) Exporter(form).exportMeasurement(item, tables[item.Index], null); }
                finally { maps.Kill(); AppSettings.Default.exportMapInExcel = false; }
            ExportToExcel several = Exporter(form);
            // The combined workbook needs this order: initialise, add each measurement, finalize,
            // then save.
            several.initializeDocumentWithFormat();
            foreach (ListViewItem item in items)
                several.exportAddMeasurementToExport(item, tables[item.Index], null);
            several.exportFinalize();
            string one = Path.Combine(_dir, "several.xlsx");
            several.exportSaveFile(one);

            for (int i = 0; i < 2; i++)
            {
                // The pattern serial_*_name.xlsx, e.g. "S123_*_E14030725.xlsx", must match exactly
                // one file per measurement.
                string file = Directory.GetFiles(_dir, smp.system.device_serial + "_*_" + Name(items[i]) + ".xlsx").Single();
                using (var wb = new XLWorkbook(file))
                {
                    AssertMeasurementSheet(file, wb.Worksheet("Report"), Name(items[i]), tables[items[i].Index], i == 1);
                    // Only the first, temporal measurement carries a GPS position, so only its
                    // sheet must hold the 180 by 180 map picture.
                    Assert.True(i == 1 || wb.Worksheet("Report").Pictures.Any(p => p.OriginalWidth == 180 && p.OriginalHeight == 180), "no map" + MapsLog());
                    if (i == 0)                                                   // y stays under its title after the missing x
                        Assert.Equal((double)tables[items[0].Index].Rows[0]["y"],
                            wb.Worksheet("Report").Row(80).CellsUsed().Single(c => c.GetString() == "y").CellBelow().GetDouble());
                }
            }
            using (var wb = new XLWorkbook(one))
            {
                IXLWorksheet summary = wb.Worksheet("Summary");
                // The Summary sheet must come first.
                Assert.Equal(new[] { "Summary" }, wb.Worksheets.Select(w => w.Name).Take(1));
                // The other sheet names, read after their last underscore, must equal the
                // measurement names in list order.
                Assert.Equal(items.Select(Name), wb.Worksheets.Skip(1).Select(w => w.Name.Substring(w.Name.LastIndexOf('_') + 1)));
                for (int i = 0; i < 2; i++)
                {
                    // Summary rows 9 and 10 list the measurements in column C, in list order.
                    Assert.Equal(Name(items[i]), summary.Cell(9 + i, 3).GetString());
                    AssertMeasurementSheet(one, wb.Worksheet(2 + i), Name(items[i]), tables[items[i].Index], i == 1);
                }
                // Column E of the second summary row gives the second measurement's type.
                Assert.Equal("FFT", summary.Cell(10, 5).GetString());
            }
            form.Dispose();
        }

        [Fact]
        public void ExportGraphToExcel_WritesTheAveragedSpectrum()
        {
            // GetSampleFFT needs the probe in FFT mode.
            smp.probe.SetDataTypeBlocking(Probes.DataType.FFT);
            var averager = new SpectrumAverager(4);
            var viewer = new SpectrumAveragerViewerControl { Dock = DockStyle.Fill };
            string file = Path.Combine(_dir, "spectrum.xlsx");
            using (var host = new Form())
            {
                host.Controls.Add(viewer);
                viewer.SetAverager(averager);
                host.Show();                                          // the viewer builds its chart when first shown
                for (int i = 0; i < 3; i++)
                {
                    ReplyFftGet fft;
                    // Each spectrum is read for the total axis and must come back as a typed FFT
                    // reply.
                    Assert.True(Await<DeviceOperationEventArgs>(cb => smp.probe.GetSampleFFT(Geometry.Axis.TOTAL, (s, e) => cb(e))).answer.GetTypedResult(out fft));
                    averager.AddSpectrum(fft.spectrum);
                    // Pumps messages so the viewer can redraw its chart after each added spectrum.
                    Application.DoEvents();
                }
                // The export reads the viewer's chart; firmware version and date formats are empty
                // strings here.
                new ExportGraphToExcel(file, smp.system.device_serial, "", "SMP2", "", "", false).exportGraph(viewer.Chart, Probes.DataType.FFT);
                // Temporal mode is restored before the assertions, so a failure below does not
                // leave the probe in FFT.
                smp.probe.SetDataTypeBlocking(Probes.DataType.TEMPORAL);

                Spectrum avg;
                Dictionary<double, double> expected;
                Assert.True(averager.GetQuadraticAvg(out avg));
                // The expected sheet content is the averager's quadratic average as
                // frequency-value pairs.
                Assert.True(avg.GetFreqValuePairs(out expected));
                using (var wb = new XLWorkbook(file))
                {
                    IXLWorksheet ws = wb.Worksheet(1);
                    // Row 1 must read "Freq" followed by the chart's series names in chart order.
                    Assert.Equal(new[] { "Freq" }.Concat(viewer.Chart.Series.Select(x => x.Name)), ws.Row(1).CellsUsed().Select(c => c.GetString()));
                    // The averaged series is the column whose title ends with "avg".
                    int column = ws.Row(1).CellsUsed().Single(c => c.GetString().EndsWith("avg")).Address.ColumnNumber;
                    // One row per frequency plus the title row.
                    Assert.Equal(expected.Count + 1, ws.LastRowUsed().RowNumber());
                    Assert.Equal(expected.Keys, ws.Column(1).CellsUsed().Skip(1).Select(c => c.GetDouble()));
                    // Values are compared rounded to 9 decimals, so differences below about 5e-10
                    // from storing doubles in the sheet are tolerated.
                    Assert.Equal(expected.Values.Select(v => Math.Round(v, 9)), ws.Column(column).CellsUsed().Skip(1).Select(c => Math.Round(c.GetDouble(), 9)));
                }
            }
        }

        /// <summary>
        /// Clicks Send on the Control center tab with the program's request code; the test reads the reply
        /// on the worker instead of the program's message box. A send that does not finish fails.
        /// </summary>
        private static string Send(Smp2Reader form)
        {
            string reply = null;
            var done = new ManualResetEvent(false);
            var worker = new BackgroundWorker();
            worker.DoWork += (s, e) => {
                // The click handler passes the WebRequest to the worker in a dictionary under
                // "request".
                var request = (WebRequest)((Dictionary<string, object>)e.Argument)["request"];
                using (WebResponse response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream())) reply = reader.ReadToEnd();
                done.Set();
            };
            // The form's worker field is replaced before the click, so the click starts this
            // worker instead of the program's.
            form.GetType().GetField("backgroundWorkerHTTPrequest", Private).SetValue(form, worker);
            // The click runs on a pool thread so this thread stays free to pump the UI messages
            // below.
            Task click = Task.Run(() => Call(form, "buttonCCSendControlCenter_Click", null, EventArgs.Empty));
            // The UI thread's messages run meanwhile, as the program's loop runs during a send: the click's
            // Invoke calls and what Mono posts to the form's thread need them.
            for (var sw = Stopwatch.StartNew(); !(click.IsCompleted && done.WaitOne(0)) && sw.ElapsedMilliseconds < 40000; Thread.Sleep(50))
                Application.DoEvents();
            // The upload counts as finished only when both the click has returned and the worker
            // has read the reply.
            bool finished = click.IsCompleted && done.WaitOne(0);
            if (!finished)                                            // frees held connections so the click ends, not in a message box
            {
                // Closes the connections held for the server path, so a pending request fails
                // instead of hanging.
                ServicePointManager.FindServicePoint(new Uri(AppSettings.Default.Control_server_path)).CloseConnectionGroup(null);
                click.Wait(20000);
                done.WaitOne(20000);
            }
            // Fails after the cleanup waits, so the click does not still run into the next test.
            Assert.True(finished, "the upload did not finish");
            return reply;
        }

        [Fact]
        public void ControlCenterUpload_UnknownDeviceIsRefused_KnownDeviceIsStoredWithItsPicture()
        {
            // The measurement is recorded in temporal mode for 2.5 s.
            string name = Log(Probes.DataType.TEMPORAL, 2500);
            string received = Path.Combine(_dir, "cc"), devices = Path.Combine(_dir, "devices.txt"), picture = Path.Combine(_dir, "site.png");
            // An empty device list makes the first upload come from an unknown device.
            File.WriteAllText(devices, "");
            // A 40 by 30 PNG that the server must store byte for byte.
            using (var bmp = new Bitmap(40, 30)) bmp.Save(picture, ImageFormat.Png);
            int port = TestPorts.Free();
            string dll = Path.GetFullPath(Path.Combine(BinDir, "../../../../../stubs/ControlCenter/bin/Debug/net10.0/ControlCenter.dll"));
            // The control-centre process gets its port, the folder it stores uploads in and the
            // device list it checks serials against.
            Process server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --port " + port + " --data \"" + received + "\" --devices \"" + devices + "\"") {
                UseShellExecute = false, RedirectStandardOutput = true }), maps = StartMaps();
            try
            {
                // Waits for its ready line so the server listens before the first send.
                Assert.True(server.StandardOutput.ReadLine().StartsWith("control centre on"));
                List<ListViewItem> items;
                Smp2Reader form = LoadForm(out items, name);
                AppSettings.Default.Control_server_path = "http://127.0.0.1:" + port + "/comm/smp/";   // the Settings dialog's Server
                // The selected measurement is set in the form's field, as a click in the
                // measurement list would.
                form.GetType().GetField("_ItemMeasureSelected", Private).SetValue(form, items[0]);
                Field<TabControl>(form, "tabControlMain").SelectedTab = Field<TabPage>(form, "tabPageControlCenter");
                // Fills the Control center tab from the list item's index.
                Call(form, "loadDataTabPageControlCenter", items[0].Index);
                form.gmapDrag("(41.3874, 2.1686)");                  // what the map page reports when the marker is placed
                Call(form, "buttonCCSearchAddress_Click", null, EventArgs.Empty);   // "Find address" fills street and city
                // Polls up to 200 times 50 ms, 10 s in all, for the address lookup to fill the
                // city.
                for (int t = 0; t < 200 && Field<TextBox>(form, "textBoxCCCity").Text == ""; t++) { Application.DoEvents(); Thread.Sleep(50); }
                Assert.True(Field<TextBox>(form, "textBoxCCCity").Text != "", "no address found" + MapsLog());   // else Send stops at a message box
                Field<PictureBox>(form, "pictureBoxControlCenter").ImageLocation = picture;

                // While the list is empty the server refuses the serial with this reply.
                Assert.Equal("DEVICE NOT EXIST", Send(form));
                // Listing the serial lets the second send through.
                File.WriteAllText(devices, smp.system.device_serial + "\n");
                Field<TextBox>(form, "textBoxCCAddress").Text += " & 171";            // the user adds the next number
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");    // a PC that writes dates with dots
                try { Assert.Equal("OK", Send(form)); }
                finally { CultureInfo.DefaultThreadCurrentCulture = null; }

                string upload = Regex.Unescape(File.ReadAllLines(Path.Combine(received, "uploads.jsonl")).Single());
                // The street is the looked-up address plus the number typed above, and the city
                // comes from the maps process.
                foreach (string field in new[] { "\"SERIAL\":\"" + smp.system.device_serial + "\"", "\"LAT\":\"41.3874\"", "\"LNG\":\"2.1686\"",
                                                 "\"DIRECTION\":\"Street 39, 169 & 171\"", "\"CITY\":\"Cell 41N 002E\"", "\"DATA\":\"" })
                    Assert.Contains(field, upload);
                // Exactly one PNG must be stored, identical to the picture sent.
                Assert.Equal(File.ReadAllBytes(picture), File.ReadAllBytes(Directory.GetFiles(received, "*.png").Single()));
                form.Dispose();
            }
            finally
            {
                // Both processes are killed even when an assertion fails.
                server.Kill();
                maps.Kill();
            }
        }
    }
}
