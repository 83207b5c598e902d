/*
 * Checks the reader's tool jobs against the shared meter fixture: main-board and expansion-board
 * firmware updates, a cross-thread GUI helper, the settings and registration dialogs, the
 * maintenance key sequence, the device log, debug traces, erase-all and the hardware test form.
 * Private controls, fields and handlers are reached by reflection through Field, SetField and
 * Call. WaitFor pumps the message loop while polling, so form code that posts to the UI thread can
 * progress during a wait. Each test gets its own temporary folder, which Dispose deletes. The
 * settings, registration and debug-trace tests put the values they change back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Firmware;
using ProbeSpecs;
using Smp;
using Smp.ExpBoard;
using Smp2Commands;
using SMP2_reader;
using Utils;
using Xunit;
using AppSettings = SMP2_reader.Properties.Settings;

namespace SMP2reader.Tests
{
    /// <summary>
    /// The reader's tool jobs (firmware updates and the update offer, settings, registration,
    /// maintenance menu, device log, debug traces, erase all data, hardware test) against the
    /// meter stand-in. Forms need X (the run uses xvfb-run).
    /// </summary>
    public class ReaderToolsJobsTests : IClassFixture<MeterStandIn>, IDisposable
    {
        private readonly MeterStandIn _meter;
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "smp2tools_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The folder of the reader's own assembly, which holds the shipped content and
        /// expansion-board files.
        /// </summary>
        private static readonly string ProgramDir = Path.GetDirectoryName(new Uri(typeof(FormUpdateFirmwareMainBoard).Assembly.CodeBase).LocalPath);
        private SMP2 smp { get { return _meter.smp; } }

        public ReaderToolsJobsTests(MeterStandIn meter)
        {
            _meter = meter;
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // xUnit calls Dispose after each test; an IOException, such as a file still open, is
            // swallowed so cleanup does not fail the test.
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// FlattenHierarchy only affects static members, so Field and SetField walk the base types
        /// themselves to find private fields declared in a base class.
        /// </summary>
        private const BindingFlags ANY = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy;

        private static object Field(object o, string name)
        {
            // Starts at the runtime type, so a field declared again in a derived class is found
            // before the base one of the same name.
            for (Type t = o.GetType(); t != null; t = t.BaseType) {
                FieldInfo f = t.GetField(name, ANY);
                if (f != null) return f.GetValue(o);
            }
            // Reached only when no type in the chain declares the name.
            throw new MissingFieldException(name);
        }

        private static void SetField(object o, string name, object value)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType) {
                FieldInfo f = t.GetField(name, ANY);
                if (f != null) { f.SetValue(o, value); return; }
            }
            throw new MissingFieldException(name);
        }

        private static void Call(object o, string name, params object[] args)
        {
            // Searches only the runtime type's own members and inherited public ones; the return
            // value is dropped.
            o.GetType().GetMethod(name, ANY).Invoke(o, args);
        }

        private static bool WaitFor(Func<bool> condition, int timeout_msec)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            // The condition is checked first, so an already true condition returns without
            // pumping; otherwise messages are pumped every 100 ms until it holds or the time runs
            // out, and callers assert on the false result.
            while (!condition()) {
                if (sw.ElapsedMilliseconds > timeout_msec) return false;
                Application.DoEvents();
                Thread.Sleep(100);
            }
            return true;
        }

        /// <summary>Bytes carrying the firmware tag the meter reads the version from.</summary>
        private static byte[] Image(int size, string product, string version)
        {
            var data = new byte[size];
            // The random generator is seeded with the size, so the same size always gives the same
            // bytes.
            new Random(size).NextBytes(data);
            // The tag carries product and version and ends with a NUL byte.
            byte[] tag = Encoding.ASCII.GetBytes("__BRAVEVIK'S__ " + product + " " + version + " 2025-11-20\0");
            // The tag is written at offset 0x400 (1024), so the size must exceed 1024 plus the tag
            // length.
            Array.Copy(tag, 0, data, 0x400, tag.Length);
            return data;
        }

        // ---------------- job 9: firmware ----------------

        [Fact]
        public void AutomaticMainBoardUpdate_BurnsTheShippedFile_AndTheMeterIsSeenAgainAfterwards()
        {
            // The accepted offer runs the main form's modal dialog, which burns content/SMP2.HEX from the
            // executable's folder, here the test runner's.
            string hex = Path.Combine(Application.StartupPath, "content", "SMP2.HEX");
            Directory.CreateDirectory(Path.GetDirectoryName(hex));
            // Overwrites any earlier copy; finally deletes it again.
            File.Copy(Path.Combine(ProgramDir, "content", "SMP2.HEX"), hex, true);
            Smp2Reader main = ReaderForm.Open(smp, _dir);
            var trigger = new FwUpdateTrigger(smp);
            int offers = 0, updates = 0;
            // Offers are counted before the dialog runs and updates after, so updates stays behind
            // offers while the modal update is in progress.
            trigger.StartUpdateMaiboard += () => {                      // on the trigger's timer thread, as in the program
                Interlocked.Increment(ref offers);
                ReaderForm.Call(main, "_automaticUpdate_StartUpdateMaiboard");
                Interlocked.Increment(ref updates);
            };
            // The offer's OK/Cancel box is answered beforehand: this serial already accepted updates.
            ((List<string>)Field(trigger, "_device_serials_accepted")).Add(smp.system.device_serial);
            try {
                // Three seconds with the meter on the current firmware must bring no offer.
                Thread.Sleep(3000);
                Assert.Equal(0, offers);                                // the meter runs lastFirmware (1.73.0)

                // Restarting the meter with an older firmware version must make the trigger offer
                // and run the update.
                _meter.Restart("--firmware 1.0.0");
                Assert.True(WaitFor(() => updates > 0, 120000), "no update below lastFirmware: " + _meter.output);
                // After the burn the meter must report the version named by the lastFirmware
                // setting.
                Assert.True(WaitFor(() => smp.system.fw_version == new FwVersionNumber(AppSettings.Default.lastFirmware), 10000), smp.system.fw_version.ToString());

                int connects = 0;
                // Counts only Connected transitions, so the reconnection after the restart is seen
                // even if is_connected was briefly true before.
                EventHandler<ConnectionEventArgs> count = (s, e) => { if (e.conn_status == ConnectionEventArgs.Status.Connected) Interlocked.Increment(ref connects); };
                smp.comms.OnConnectionStateChanged += count;
                _meter.Restart("");                                     // the meter leaves and comes back
                Assert.True(WaitFor(() => connects > 0 && smp.comms.is_connected, 30000), "the meter is not seen again: " + _meter.output);
                // Unsubscribed so the shared connection does not keep the counter after this test.
                smp.comms.OnConnectionStateChanged -= count;
            } finally {
                ReaderForm.CloseAll();
                File.Delete(hex);
            }
        }

        [Fact]
        public void FirmwareFileWithoutTag_IsRefused_AndNoBurnStarts()
        {
            string plain = Path.Combine(_dir, "PLAIN.HEX");
            // 4000 identical HEX records with no firmware tag anywhere in the file.
            File.WriteAllText(plain, string.Join("\n", Enumerable.Repeat(":00000001FF", 4000)));
            bool burn = false;
            Action started = () => burn = true;
            smp.OnFirmwareBurnStarted += started;
            try {
                // UpdateFirmware returns true when the update job starts; the refusal happens
                // while it runs.
                Assert.True(smp.UpdateFirmware(plain, null));
                Assert.True(WaitFor(() => !smp.firmware_update_running, 30000));
                // An extra second so a late burn-start event would still be caught.
                Thread.Sleep(1000);
                Assert.False(burn);
                Assert.True(smp.comms.is_connected);                     // the meter did not leave the bus
            } finally {
                smp.OnFirmwareBurnStarted -= started;
            }
        }

        [Fact]
        public void ExpansionBoardUpdate_RunsUpdaterInRam_FlashesFrames_NewVersionReported()
        {
            string updater_bin = Path.Combine(ProgramDir, "ExpBoard", "Exp400k", "UPDX400K.bin");
            string new_bin = Path.Combine(_dir, "EXP297.BIN");
            // 0x11000 is 69632 bytes, one block of 0x1000 past 0x10000.
            File.WriteAllBytes(new_bin, Image(0x11000, "EXP400K", "2.97"));      // > 0x10000: safety bytes go last

            ExpBoardUpdater updater = smp.expansion_400k.updater;
            FirmwareChangedEventArgs result = null;
            // The event args are kept so the test can read whether the new firmware runs.
            updater.OnFirmwareChanged += (s, e) => result = e;
            // SetNewProgram takes UPDX400K.bin from the program's folder (the entry executable's), which a
            // test runner is not: the same two stages are started here with the shipped updater.
            SetField(updater, "_new_bin_path", new_bin);
            SetField(updater, "_new_baudrate", 4000000);
            var in_ram_runner = (ExpBoardProgramChanger)Field(updater, "_in_ram_runner");
            // Starts the first stage, running the shipped updater in the board's RAM at 4,000,000
            // baud.
            Assert.True(in_ram_runner.SetNewProgram(updater_bin, 4000000));

            // Flashing may take up to 120 s; the meter's output is the failure message.
            Assert.True(WaitFor(() => result != null, 120000), _meter.output);
            Assert.True(result.new_firmware_is_running);
            // The version is read again from the board, then polled until it reads 2.97.
            smp.expansion_400k.LoadExpBoardData();
            Assert.True(WaitFor(() => smp.expansion_400k.version == new FwVersionNumber("2.97"), 10000), smp.expansion_400k.version.ToString());
        }

        [Fact]
        public void HiddenControlShownFromWorker_StaysOnUiThread_LaterUpdatesDoNotBlock()
        {
            // The expansion-board dialog shows its hidden "processing" picture from updater threads.
            Form form = null;
            var label = new Label { Visible = false };
            var ready = new ManualResetEvent(false);
            // A separate STA thread with its own message loop owns the form, as the program's UI
            // thread does.
            var ui = new Thread(() => {
                form = new Form();
                form.Controls.Add(label);
                // Set on Shown, so the form's handle exists before the worker calls start.
                form.Shown += (s, e) => ready.Set();
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ready.WaitOne(10000));
            try {
                // Showing the hidden label from a pool thread must return within 5 s.
                Assert.True(Task.Run(() => GuiUtils.ShowControl(label)).Wait(5000));
                Assert.True(Task.Run(() => GuiUtils.SetText(label, "busy")).Wait(5000), "Invoke to a thread without a message loop");
                Assert.Equal("busy", label.Text);
            } finally {
                // The form is closed on its own thread, which ends Application.Run and lets the
                // thread finish.
                form.BeginInvoke(new Action(form.Close));
                ui.Join(5000);
            }
        }

        // ---------------- job 10: settings, registration ----------------

        [Fact]
        public void SettingsDialogOk_SavesTheValues_TheNextStartReadsThem()
        {
            AppSettings s = AppSettings.Default;
            // Original values, written back and saved in finally.
            string gps = s.GPS_format, limits = s.ExportLimitLines;
            int zoom = s.googleMapsZoom;
            try {
                // The settings dialog is a private type nested in the main form.
                Type type = typeof(Smp2Reader).GetNestedType("Settings", BindingFlags.NonPublic);
                using (var dialog = (Form)Activator.CreateInstance(type)) {
                    ((ComboBox)Field(dialog, "comboBoxGpsFormat")).SelectedIndex = 1;
                    ((NumericUpDown)Field(dialog, "numericMapZoom")).Value = 9;
                    var lines = (CheckedListBox)Field(dialog, "checkedListBoxLimitLines");
                    for (int i = 0; i < lines.Items.Count; i++) lines.SetItemChecked(i, i == 1);    // "PSA Keyless entry"
                    // The OK handler stores the dialog's values and saves them.
                    Call(dialog, "buttonOk_Click", null, EventArgs.Empty);
                }
                // A new settings instance reads the saved values rather than the Default instance
                // held in memory.
                var next_start = new AppSettings();
                Assert.Equal("1", next_start.GPS_format);
                Assert.Equal(9, next_start.googleMapsZoom);
                // The stored value lists limit-line ids, each followed by a semicolon.
                Assert.Equal(Limit.Id.StandardPSA2 + ";", next_start.ExportLimitLines);
                Assert.True(new SettingsExportLimitLines().IsToBeExported(Limit.Id.StandardPSA2));
                Assert.False(new SettingsExportLimitLines().IsToBeExported(Limit.Id.StandardPSA1));
                // Under Mono a <userSettings> block in the program's .config makes Save write an empty user.config.
                var config = new System.Xml.XmlDocument();
                config.Load(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(Smp2Reader).Assembly.CodeBase).LocalPath),
                    "../../../../../SMP2_reader/app.config")));
                // The check reads the reader project's source app.config, found relative to the
                // reader assembly.
                Assert.Equal(0, config.GetElementsByTagName("userSettings").Count);
            } finally {
                s.GPS_format = gps;
                s.googleMapsZoom = zoom;
                s.ExportLimitLines = limits;
                s.Save();
            }
        }

        [Fact]
        public void Registration_NavigatesWithoutEngine_ReminderButtonsStoreTheChoice()
        {
            AppSettings s = AppSettings.Default;
            bool before = s.tobeRegistered;
            var culture = Thread.CurrentThread.CurrentCulture;
            // Both cultures are saved and put back in finally.
            var ui_culture = Thread.CurrentThread.CurrentUICulture;
            try {
                Smp2Reader main = ReaderForm.Open(smp, _dir);
                ReaderForm.Call(main, "productRegistrationToolStripMenuItem_Click", null, EventArgs.Empty);
                Registration shown = null;
                // Pumps until a Registration form is open, failing after 10 s.
                ReaderForm.Pump(() => (shown = Application.OpenForms.OfType<Registration>().FirstOrDefault()) != null, 10000, "no registration form");
                Assert.False(shown.InvokeRequired);                     // on the program's UI thread, no loop of its own
                using (var form = shown) {
                    form.loadForm(smp.system.device_serial, "xx");     // unknown language: the English page
                    // Each reminder button saves its choice at once, which a fresh settings
                    // instance then reads.
                    Call(form, "buttonDoNotRemind_Click", null, EventArgs.Empty);
                    Assert.False(new AppSettings().tobeRegistered);
                    Call(form, "buttonRemindLater_Click", null, EventArgs.Empty);
                    Assert.True(new AppSettings().tobeRegistered);
                }
            } finally {
                // Closes the forms opened here, then restores the saved setting and cultures.
                ReaderForm.CloseAll();
                s.tobeRegistered = before;
                s.Save();
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = ui_culture;
            }
        }

        // ---------------- job 11: maintenance ----------------

        private class KeyForm : Form
        {
            /// <summary>
            /// OnKeyDown and OnKeyUp are protected, so these raise key events without a keyboard.
            /// </summary>
            public void Press(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
            public void Release(Keys key) { OnKeyUp(new KeyEventArgs(key)); }
        }

        /// <summary>Keys pressed in turn ("-" releases all held keys); a key pressed while held is its auto-repeat.</summary>
        [Theory]
        [InlineData("ControlKey Menu D", 1)]
        [InlineData("Menu ControlKey D", 0)]                            // strict order
        [InlineData("ControlKey Menu Menu D", 1)]                       // auto-repeat of Alt is one press
        [InlineData("ControlKey Menu D - ControlKey Menu D", 2)]        // typed again: the handler flips the menu back
        public void MaintenanceSequence_CtrlAltD_IsMatchedInOrder(string keys, int matches)
        {
            using (var form = new KeyForm()) {
                int count = 0;
                // Ctrl, Alt and D in strict order; each match adds one to count.
                new KeyTracker(form).SubscribeToSequence(new List<Keys> { Keys.ControlKey, Keys.Menu, Keys.D }, KeyTracker.MatchType.Strict, () => count++);
                var held = new List<Keys>();
                foreach (string k in keys.Split(' ')) {
                    // "-" releases every held key in press order; a key pressed twice is released
                    // twice.
                    if (k == "-") { held.ForEach(form.Release); held.Clear(); continue; }
                    // Key names are parsed by name into the Keys enum.
                    var key = (Keys)Enum.Parse(typeof(Keys), k);
                    form.Press(key);
                    held.Add(key);
                }
                Assert.Equal(matches, count);
            }
        }

        [Fact]
        public void DeviceLog_IsDownloadedFromTheMeter()
        {
            FileOpCompleteEventArgs got = null;
            // The download's completion callback stores its event args.
            Assert.True(smp.disk.GetFile("log.txt", (s, e) => got = e, null));
            Assert.True(WaitFor(() => got != null, 30000));
            // The file must be synchronized and present on local disk.
            Assert.True(got.is_synchronized && got.data_file.exists_locally);
            Assert.Contains("boot, firmware", File.ReadAllText(got.data_file.local_path));
        }

        [Fact]
        public void DebugTracesForm_Ok_WritesTheTracesToTheChosenFile()
        {
            string file = Path.Combine(_dir, "trace.log");
            // The previous logging state, restored in finally.
            bool was_on = DebugUtils.LogToFile;
            string was_path = DebugUtils.LogFilePath;
            try {
                using (var form = new UtilityForms.FormLogDebugTracesConf()) {
                    ((CheckBox)Field(form, "checkBoxLogToFile")).Checked = true;
                    ((TextBox)Field(form, "textBoxFile")).Text = file;
                    // OK applies the checkbox and file path to the debug logging settings.
                    Call(form, "buttonOk_Click", null, EventArgs.Empty);
                }
                // A trace written after the dialog must land in the chosen file.
                DebugUtils.Trace("after the dialog {0}", 42);
                Assert.Contains("after the dialog 42", File.ReadAllText(file));
            } finally {
                DebugUtils.LogToFile = was_on;
                DebugUtils.LogFilePath = was_path;
            }
        }

        [Fact]
        public void EraseAllData_LeavesNoMeasurementsAndNoSnapshots()
        {
            // A measurement with a screenshot taken during it, so both a measurement and a
            // snapshot exist before the erase.
            Assert.True(new DeviceOperation(new CommandMeasureStart(10000, "erase me"), smp.comms).RunBlocking().is_success, _meter.output);
            Thread.Sleep(2500);
            smp.keyboard.SendKey(Keyboard.Key.REMOTE_COMMAND_SCREENSHOT);
            Thread.Sleep(1000);
            Assert.True(new DeviceOperation(new CommandMeasureStop(3000), smp.comms).RunBlocking().is_success);
            // Runs a list query, waits up to 10 s for its callback and counts the rows; a null
            // table counts as zero.
            Func<Action<EventHandler<BackGroundDataGotEventArgs>>, int> rows = query => {
                DataTable table = null;
                var done = new ManualResetEvent(false);
                query((s, e) => { table = e.result_DataTable; done.Set(); });
                Assert.True(done.WaitOne(10000));
                return table == null ? 0 : table.Rows.Count;
            };
            Assert.True(rows(cb => smp.user_data.GetMeasures(cb, (s, e) => { })) > 0);
            Assert.True(rows(cb => smp.user_data.GetSnapshots(cb, (s, e) => { })) > 0);

            smp.system.Lock();                                          // as buttonFactoryEraseAllData_Click does
            smp.disk.DeleteAllData(null);
            smp.system.Unlock();

            Assert.Equal(0, rows(cb => smp.user_data.GetMeasures(cb, (s, e) => { })));
            Assert.Equal(0, rows(cb => smp.user_data.GetSnapshots(cb, (s, e) => { })));
        }

        [Fact]
        public void HardwareTestForm_ShowsTheConnectedProbe()
        {
            // Waits up to 10 s until the probe's serial is known.
            Assert.True(WaitFor(() => !string.IsNullOrEmpty(smp.probe.serial), 10000));
            using (var form = new FormMWC(smp)) {
                form.Show();
                Func<Control, IEnumerable<Control>> all = null;
                // Declared before it is assigned so the lambda can call itself; it lists a control
                // and all its descendants.
                all = c => new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(all));
                // Any control in the form may show the serial; polled for up to 15 s.
                Assert.True(WaitFor(() => all(form).Any(c => c.Text.Contains(smp.probe.serial)), 15000));
                form.Close();
            }
        }
    }
}
