// Stand-in for the SMP2 meter (no real meter exists here): the device state and the answer to every
// command the PC program sends (gaps/protocol.md §2). Values are computed from the state and a simple
// field model, never canned. Enum codes that reach the wire are the constants below.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Smp2Device
{
    partial class Device
    {
        // Wire codes of the PC's enums (FieldUnits.Units, EmData.Field, Probes.DataType, EmData.Filtering, Limit.Id, Probes.AvgType).
        public const int UNIT_E = 0, UNIT_H = 2;                 // V/m, µT: the units the values are given in
        public const int FIELD_E = 0, FIELD_H = 1;
        public const int DT_FFT = 1, DT_TIME = 3, DT_FREQLOG = 4, DT_MAXMIN = 5;
        public static readonly string[] Filterings = { "GND", "STATIC", "VARIABLE", "STATIC_VARIABLE" };
        static readonly Dictionary<string, int> LimitIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) {
            { "NONE", 0 }, { "PUBLIC", 1 }, { "AccessPublic", 1 }, { "LOW", 1 }, { "WORKERS", 2 }, { "AccessWorkers", 2 }, { "HIGH", 2 },
            { "ICNIRP_2010_General_public_ElecField_LIMIT", 3 }, { "GuideLines_gb8702", 4 }, { "StandardGB", 4 }, { "LorvolinPsa", 5 },
            { "StandardPSA1", 5 }, { "LorvolinPsaKeyless", 6 }, { "StandardPSA2", 6 }, { "EMF", 7 }, { "ProbeMax", 59 } };
        static readonly int[] LimitsAvailable = { 0, 1, 2, 3, 4, 5, 6, 7, 59 }, LimitsFree = { 0, 1, 2, 59 };   // the others need a licence
        static readonly string[] Keys = { "F1", "F2", "F3", "F4", "LEFT", "RIGHT", "UP", "DOWN", "OK", "HOME", "BACK", "PRINTSCREEN", "ON_OFF" };
        const int NapDefault = 5, RebootSeconds = 4, BurnSeconds = 8, GainCount = 2;

        readonly string _dir;
        readonly Db _db;
        readonly Random _rnd = new Random();
        readonly Stopwatch _up = Stopwatch.StartNew();
        TimeSpan _clockOffset;
        long _lastTick;

        // system
        public string Firmware;
        readonly string _serial, _microSerial;
        bool _locked;
        int _menu, _page, _lcdLevel = 80;
        bool _lcdAuto = true;
        double _chargeMah;
        const double CapacityMah = 5200;
        DateTime _lastOnCount;
        public int OfflineSeconds;        // set by a command: the server drops the link and listens again after this
        public bool RebootAfterOffline;   // RESET and UPDATE_FIRMWARE come back rebooted, TAKE_NAP does not
        string _pendingFirmware;          // version to come back with after UPDATE_FIRMWARE

        // probe and live view
        readonly bool _probe;
        readonly string _probeSerial;
        long _probeId = -1;
        int _field, _filtering = 2, _dataType = DT_TIME, _filter = 10, _span = 400, _fftAvg, _cursorBin = 200, _samplingMode;
        int _gainLevel = -1, _lastAutoLevel = 1, _refLimit = 59;
        int _unitE = UNIT_E, _unitH = UNIT_H;
        bool _autozeroed;
        int _sensorInput;                 // AUTOZERO_SET_INPUT: 1 = sensor input not connected, 0 = connected
        DateTime _maxHoldFrom, _zeroedAt, _bbStart = DateTime.MinValue, _wphStart = DateTime.MinValue;
        double[,] _offsetRead = new double[GainCount, 3];

        // logging
        bool _logging;
        long _measId = -1, _lastSampleId;
        DateTime _logStart, _logNext;
        readonly Queue<double> _window = new Queue<double>();   // t of the running rows in the averaging interval
        double _avgInterval = 6, _logInterval = 1;
        int _avgType = 1;

        public Device(string dir, string firmware, string serial, string probeSerial)
        {
            _dir = dir;
            Directory.CreateDirectory(dir);
            Firmware = firmware;
            _serial = serial;
            _microSerial = "0x" + (serial.Aggregate(17L, (h, c) => h * 31 + c) & 0xFFFFFFFFFFL).ToString("X10");
            _probe = !string.IsNullOrEmpty(probeSerial);
            _probeSerial = probeSerial;
            _db = new Db(Path.Combine(dir, Db.FileName), Now);
            _chargeMah = CapacityMah * 0.62;
            if (!File.Exists(LogPath)) Log("log created");
            Boot();
        }

        public DateTime Now { get { var n = DateTime.Now + _clockOffset; return n.AddTicks(-(n.Ticks % TimeSpan.TicksPerSecond)); } }

        string LogPath { get { return Path.Combine(_dir, "log.txt"); } }

        void Log(string line)
        {
            File.AppendAllText(LogPath, Reply.Fmt(Now) + " " + line + "\r\n", Encoding.ASCII);
        }

        /// <summary>Start-up, also after RESET and a firmware burn: clock and tick restart, logging ends.</summary>
        void Boot()
        {
            if (_logging) StopLogging("measurement ended by restart");
            if (_pendingFirmware != null) { Log("firmware updated from " + Firmware + " to " + _pendingFirmware); Firmware = _pendingFirmware; }
            _pendingFirmware = null;
            _up.Restart();
            _lastTick = 0;
            _maxHoldFrom = _zeroedAt = DateTime.Now;
            _lastOnCount = DateTime.Now;
            ReloadConf();
            if (_probe)
            {
                _probeId = _db.Long("SELECT id FROM Probes WHERE serial = @p0", _probeSerial);
                if (_probeId < 0)
                    _probeId = _db.Insert("INSERT INTO Probes (serial, date_last_seen, date_first_seen, connection_count, measure_count,"
                        + " connected_time_sec, type, probe_profile_id, version, class) VALUES (@p0,@p1,@p1,0,0,0,@p2,0,1,1)",
                        _probeSerial, Now, ProbeType);
                _db.Exec("UPDATE Probes SET connection_count = connection_count + 1, date_last_seen = @p1 WHERE id = @p0", _probeId, Now);
                _db.Count("probe_connected", 1, Now);
                for (int g = 0; g < GainCount; g++) for (int a = 0; a < 3; a++) _offsetRead[g, a] = FactoryOffset(g, a);
            }
            Log("boot, firmware " + Firmware + (_probe ? ", probe " + _probeSerial : ", no probe"));
        }

        void ReloadConf()
        {
            _unitE = _db.ConfInt("data_display_unit_E", UNIT_E);
            _unitH = _db.ConfInt("data_display_unit_H", UNIT_H);
            _field = _db.ConfInt("data_field", 0) == FIELD_H ? FIELD_H : FIELD_E;
            _filter = _db.ConfInt("exp400_filter", 10);
            _span = _db.ConfInt("exp400_span", 400);
            _fftAvg = _db.ConfInt("exp400_avg", 0);
            _cursorBin = _db.ConfInt("cursor_bin_num", 200);
            _samplingMode = _db.ConfInt("sampling_mode", 0);
            _lcdAuto = _db.ConfInt("lcd_auto_adjust", 1) != 0;
            _lcdLevel = _db.ConfInt("lcd_manual_level", 80);
        }

        /// <summary>Answers one received frame; a bad MD5 or malformed frame gets an error reply.</summary>
        public string Handle(byte[] frame)
        {
            string err;
            Cmd c = Frame.Parse(frame, out err);
            if (c == null) return Reply.Error(1, err);
            try { return Dispatch(c); }
            catch (Microsoft.Data.Sqlite.SqliteException ex) { return Reply.Error(6, "SQL error: " + ex.Message); }
            catch (IOException ex) { return Reply.Error(5, "File error: " + ex.Message); }
            catch (UnauthorizedAccessException ex) { return Reply.Error(5, "File error: " + ex.Message); }
            catch (Exception ex) { Console.Error.WriteLine(ex); return Reply.Error(99, "Internal error: " + ex.Message); }
        }

        static string Bad(string what) { return Reply.Error(3, "Invalid parameter " + what); }
        static string NoProbe() { return Reply.Error(28, "No probe connected"); }
        static string Busy() { return Reply.Error(10, "Not allowed while logging"); }

        string Dispatch(Cmd c)
        {
            string n = c.Name;
            Reply r = Reply.Ok(n);
            bool needsProbe = n == "PROBE_INFO" || n == "GET_GAIN" || n == "SET_GAIN" || n == "GET_SAMPLE" || n == "GET_FFT" || n == "GET_VOLTS"
                || n == "GET_OFFSET" || n == "READ_OFFSET" || n.StartsWith("AUTOZERO") || n.StartsWith("EXP400K_OFFSET_CALC") || n == "GET_CORRECTION"
                || n == "MEASURE_START" || n == "PROBE_FEED_V";
            if (needsProbe && !_probe) return NoProbe();
            if (n.StartsWith("LICENSE_") && n.EndsWith("_SET")) { Log("licence change refused"); return Reply.Error(7, "Licence not accepted"); }
            switch (n)
            {
                // ---- system ----
                case "INFO_SYSTEM":
                    return r.T("device", "SMP2").T("comm_buffer_size", 8192).T("serial_micro", _microSerial).T("firmware_version", Firmware)
                        .T("eeprom_data_struct_version", 3).T("serial_device", _serial).T("eeprom_reset_date", "2023-03-14").T("hardware_version", 21).Done();
                case "GET_TIME": case "INFO_CFG":
                    return r.T("local_time", Now).Done();
                case "SET_TIME":
                    {
                        DateTime t;
                        if (!DateTime.TryParseExact(c.Get("new_date_time") ?? "", new[] { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH.mm.ss", "yyyy-MM-dd H:mm:ss" },
                                CultureInfo.InvariantCulture, DateTimeStyles.None, out t)) return Bad("new_date_time");
                        _clockOffset = t - DateTime.Now;
                        Log("clock set");
                        return r.T("local_time", Now).Done();
                    }
                case "LOCK_DEV":
                    _locked = c.Get("lock") != "0";
                    return r.T("lock", _locked).Done();
                case "TAKE_NAP":
                    {
                        long s = c.Long("length_s", NapDefault);
                        if (s < 1 || s > 600) return Bad("length_s");
                        OfflineSeconds = (int)s;
                        Log("nap " + s + " s");
                        _db.Count("system_off", 1, Now);
                        return r.T("length_s", s).Done();
                    }
                case "RESET":
                    OfflineSeconds = RebootSeconds;
                    RebootAfterOffline = true;
                    _db.Count("system_off", 1, Now);
                    Log("reset requested");
                    return r.Done();
                case "ECHO":
                    return r.T("msg", c.Get("msg") ?? "").Done();
                case "KEY":
                    return Key(c.Get("key") ?? "", r);
                case "BATTERY_INFO":
                    {
                        double soc = _chargeMah / CapacityMah;
                        return r.T("capacity_mAh", (int)CapacityMah).T("charge_mAh", (int)_chargeMah).T("is_charging", soc < 1).T("is_plugged", true)
                            .T("voltage_mV", (int)(3500 + 700 * soc)).T("temperature_C", R6(27 + 3 * soc + Math.Sin(Secs(Now) / 300)))
                            .T("fan_control_C", 45).Done();
                    }
                case "GET_LCD_INFO":
                    return r.T("is_auto", _lcdAuto).T("level_percent", _lcdLevel).T("lcd_model", 0).Done();
                case "SET_UI_CURSOR":
                    {
                        long b = c.Long("cursor_bin", -1);
                        if (b < 0 || b >= LiveBins) return Bad("cursor_bin");
                        _cursorBin = (int)b;
                        _db.SetConf("cursor_bin_num", b);
                        return r.T("cursor_bin", b).Done();
                    }
                case "SNAPSHOT":
                    {
                        long row = c.Long("start_row", -1), rows = c.Long("num_rows", -1);
                        if (row < 0 || rows < 1 || row + rows > Screen.Height) return Bad("start_row/num_rows");
                        return r.T("start_row", row).T("num_rows", rows).T("screen_pixels_b64", Convert.ToBase64String(ScreenRows((int)row, (int)rows))).Done();
                    }

                // ---- licences: nothing optional bought ----
                case "LICENSE_GPS_GET":
                    return r.T("enabled", false).Done();
                case "LICENSE_PROBES_GET":
                    return r.T("license", 0).Done();
                case "LICENSE_LANGS_GET":
                    foreach (string l in new[] { "en", "es", "fr", "de", "it" }) r.T("lang_installed", l);
                    return r.T("lang_licensed", "en").Done();
                case "LICENSE_LIMITS_GET":
                    foreach (int id in LimitsAvailable) r.T("limit_available", id);
                    foreach (int id in LimitsFree) r.T("limit_licensed", id);
                    return r.Done();

                // ---- probe ----
                case "PROBE_INFO":
                    return r.Open("probe").T("serial", _probeSerial).T("type", "WP" + ProbeType.ToString("00")).T("date", "2022-11-08")
                        .T("version", "1").T("class", "1").T("calibration", string.Join(";", Enumerable.Range(0, 3).Select(a => Reply.Fx(Sensitivity(a)))) + ";")
                        .T("limits", string.Join(";", LimitsFree)).Close("probe").Done();
                case "GET_GAIN":
                    return r.T("gain_mode", _gainLevel < 0 ? 2 : _gainLevel).T("probe_gain", _gainLevel).T("num_gains", GainCount)
                        .T("accepted_gain_modes", "0;1;2").T("sens_accepted_modes", "0;1").T("sens_mode", 1).T("sens_count", 1).T("sens_value", 0).Done();
                case "SET_GAIN":
                    {
                        // mode 0 = automatic, 1 = fixed high gain (level 1), 2 = fixed at the level in use; no mode = unchanged.
                        // Reply mode: 0 high gain, 2 low gain, -1 automatic.
                        string m = c.Get("mode");
                        if (m == "0") _gainLevel = -1;
                        else if (m == "1") _gainLevel = 1;
                        else if (m == "2") _gainLevel = Model(Now).Level;
                        else if (m != null) return Bad("mode");
                        return r.T("mode", _gainLevel < 0 ? -1 : _gainLevel == 1 ? 0 : 2).T("gain", _gainLevel).T("num_gains", GainCount)
                            .T("accepted_gain_modes", "0;1;2").Done();
                    }
                case "LIMIT":
                    {
                        string l = c.Get("limit");
                        int id;
                        if (string.IsNullOrEmpty(l)) return Bad("limit");
                        if (!LimitIds.TryGetValue(l, out id) && !int.TryParse(l, out id)) return Bad("limit");
                        if (Array.IndexOf(LimitsFree, id) < 0) return Reply.Error(7, "Limit not licensed");
                        _refLimit = id;
                        return r.T("limit", l).Done();
                    }
                case "SET_FIELD":
                    {
                        string f = c.Get("field");
                        if (_logging) return Busy();
                        if (f == "FIELD_E") _field = FIELD_E; else if (f == "FIELD_H") _field = FIELD_H; else return Bad("field");
                        _db.SetConf("data_field", _field);
                        return r.T("field", _field == FIELD_E ? "E" : "H").Done();
                    }
                case "SET_FIELD_STATIC_VARIABLE":
                    {
                        int i = Array.IndexOf(Filterings, c.Get("field_type") ?? "");
                        if (i < 0) return Bad("field_type");
                        _filtering = i;
                        return r.T("field_type", Filterings[i]).Done();
                    }
                case "SET_DATA_TYPE":
                    {
                        string d = c.Get("data");
                        if (_logging) return Busy();
                        if (d == "time") _dataType = DT_TIME; else if (d == "freq") _dataType = DT_FFT; else if (d == "freqlog") _dataType = DT_FREQLOG;
                        else return Bad("data");
                        return r.T("data", d).Done();
                    }
                case "EXP400K_AVG":
                    {
                        long a = c.Long("avg", -1);
                        if (a < 0 || a > 9) return Bad("avg");
                        _fftAvg = (int)a;
                        _db.SetConf("exp400_avg", a);
                        return r.T("avg", a).Done();
                    }
                case "EXP400K_FILTER":
                    {
                        long f = c.Long("filter", -1);
                        if (f != 1 && f != 10 && f != 25 && f != 100) return Bad("filter");
                        _filter = (int)f;
                        _db.SetConf("exp400_filter", f);
                        return r.T("filter", f).Done();
                    }
                case "EXP400K_SPAN":
                    {
                        long s = c.Long("span", -1);
                        if (s != 40 && s != 400) return Reply.Error(3, "Span not available for this probe");
                        _span = (int)s;
                        _db.SetConf("exp400_span", s);
                        return r.T("span", s).Done();
                    }
                case "GET_SAMPLE":
                    return Sample(r);
                case "GET_FFT":
                    return Fft(c, r);
                case "GET_VOLTS":
                    {
                        var m = Model(Now);
                        int g = m.Level;
                        string[] ax = { "x", "y", "z" };
                        for (int a = 0; a < 3; a++) r.T("v_" + ax[a], R6(m.Axis(a) * Sensitivity(a) * GainFactor(g) + Offset(g, a)));
                        for (int a = 0; a < 3; a++) r.T("n_" + ax[a], R6(m.Noise * Sensitivity(a) * GainFactor(g) * (0.8 + 0.4 * _rnd.NextDouble())));
                        return r.T("rms_t", R6(m.Total)).T("rms_x", R6(m.Axis(0))).T("rms_y", R6(m.Axis(1))).T("rms_z", R6(m.Axis(2))).Done();
                    }
                case "PROBE_FEED_V":
                    return r.T("v5_plus", R6(5.02 + 0.01 * Math.Sin(Secs(Now) / 50))).T("v5_minus", R6(-4.97 - 0.01 * Math.Cos(Secs(Now) / 70))).Done();
                case "GET_OFFSET":
                    for (int g = 0; g < GainCount; g++)
                    {
                        for (int a = 0; a < 3; a++) _offsetRead[g, a] = Offset(g, a);
                        r.Open("sample").T("gain", g).T("offsets_mV", Triple(a => _offsetRead[g, a]))
                            .T("noise_mV", Triple(a => (g == 1 ? 0.05 : 0.3) * (0.8 + 0.4 * _rnd.NextDouble()))).Close("sample");
                    }
                    return r.Done();
                case "READ_OFFSET":
                    for (int g = 0; g < GainCount; g++) r.Open("sample").T("gain", g).T("offsets_mV", Triple(a => _offsetRead[g, a])).Close("sample");
                    return r.Done();
                case "AUTOZERO_BB":
                    if (Autozero(_bbStart) != 1) _bbStart = DateTime.Now;
                    return r.T("offset_bb_start", true).Done();
                case "AUTOZERO_BB_STATUS":
                    {
                        int s = Autozero(_bbStart);
                        double since = (DateTime.Now - _bbStart).TotalSeconds;
                        return r.T("offset_bb_status", s == 0 ? "idle" : s == 1 ? (since < 0.5 ? "started" : "ongoing") : "done").Done();
                    }
                case "EXP400K_OFFSET_CALC_START":
                    if (Autozero(_wphStart) != 1) _wphStart = DateTime.Now;
                    return r.T("offset_start", true).Done();
                case "EXP400K_OFFSET_CALC_STATUS":
                    {
                        int s = Autozero(_wphStart);
                        return r.T("status", s == 0 ? "PENDING" : s == 1 ? "RUNNING" : "OFFSET OK").Done();
                    }
                case "AUTOZERO_SET_INPUT":
                    {
                        string i = c.Get("input");
                        if (i != "0" && i != "1") return Bad("input");
                        _sensorInput = i == "1" ? 1 : 0;
                        return r.T("autozero_set_input", _sensorInput).Done();
                    }
                case "RESET_UI":
                    _maxHoldFrom = DateTime.Now;
                    return r.Done();
                case "GET_CORRECTION":
                    r.T("f_max", 400000000L).T("f_min", 10L);
                    foreach (long f in new[] { 50L, 1000L, 100000L, 10000000L })
                    {
                        double k = 1 + 0.012 * Math.Log10(f / 50.0);
                        r.Open("point").T("f", f).T("x", R6(k)).T("y", R6(k * 1.004)).T("z", R6(k * 0.997)).T("greater_f_valid", 1).Close("point");
                    }
                    return r.Done();

                // ---- expansion board ----
                case "GET_EXPBOARD":
                    return r.T("exp400k_is_present", true).T("is_hibernating", false).T("is_powered", true).T("baudrate", _db.ConfInt("exboard_baudrate", 4000000)).Done();
                case "EXP400K_VERSION":
                    return r.T("version", ExpVersion()).Done();
                case "EXPBOARD_SEND_DATA":
                    {
                        string resp = ExpBoardFrame(c.Get("hex_data") ?? "");
                        return resp == null ? Bad("hex_data") : r.T("hex_response", resp).Done();
                    }
                case "EXP400K_RUN_FIRMWARE":
                    {
                        string p = c.Get("file_path") ?? "";
                        if (Map(p) == null || !File.Exists(Map(p))) return Reply.Error(4, "File not found");
                        Log("expansion board runs " + p);
                        return r.T("file_path", p).Done();
                    }

                // ---- logging and stored data ----
                case "MEASURE_START":
                    {
                        if (_logging) return Busy();
                        string name = c.Get("measure_name");
                        StartLogging(name);
                        return r.Done();
                    }
                case "MEASURE_STOP":
                    if (_logging) StopLogging("measurement stopped");
                    return r.Done();
                case "MEASURE_STATUS":
                    return Status(r);
                case "GET_MEAS_STATS":
                    {
                        long id = c.Long("meas_id", -1);
                        var m = _db.Rows("SELECT field FROM Measures WHERE id = @p0", id);
                        if (m.Count == 0) return Reply.Error(11, "Measure not found");
                        object[] s = _db.Stats(id, LimitValue(Convert.ToInt32(m[0][0])));
                        r.T("meas_id", id);
                        if (s != null)
                            r.T("rms_max", s[0]).T("rms_min", s[1]).T("rms_avg", R6((double)s[2])).T("rms_avg_max", s[3])
                             .T("peak_max", s[4]).T("peak_min", s[5]).T("limit_instant_max_pc", R6((double)s[6]))
                             .T("gps_count", 0).T("gps_lowest_id", -1).T("gps_best_id", -1).T("samples_count", s[7]).T("samples_min_id", s[8]);
                        else r.T("samples_count", 0);
                        return r.Done();
                    }
                case "DELETE_MEASURE":
                    {
                        long id = c.Long("meas_id", -1);
                        if (_logging && id == _measId) return Busy();
                        if (_db.Exec("DELETE FROM Measures WHERE id = @p0", id) == 0) return Reply.Error(11, "Measure not found");
                        _db.Exec("DELETE FROM Samples WHERE meas_id = @p0", id);
                        _db.Exec("DELETE FROM MeasureStats WHERE meas_id = @p0", id);
                        Log("measure " + id + " deleted");
                        return r.T("meas_id", id).Done();
                    }
                case "DEL_ALL_DATA": case "DEL_ALL_MEAS":
                    {
                        var sw = Stopwatch.StartNew();
                        if (_logging) StopLogging("measurement ended by data deletion");
                        foreach (string t in n == "DEL_ALL_DATA" ? new[] { "Measures", "Samples", "MeasureStats", "GpsSamples", "Snapshots" }
                                                                  : new[] { "Measures", "Samples", "MeasureStats" })
                            _db.Exec("DELETE FROM " + t);
                        if (n == "DEL_ALL_DATA" && Directory.Exists(Path.Combine(_dir, "CAPTURES"))) Directory.Delete(Path.Combine(_dir, "CAPTURES"), true);
                        Log(n == "DEL_ALL_DATA" ? "all data deleted" : "all measures deleted");
                        return r.T("elapsed_secs", (long)sw.Elapsed.TotalSeconds).Done();
                    }
                case "RELOAD_DB_MEAS_CONF":
                    ReloadConf();
                    return r.T("local_time", Now).Done();
                case "QUERY":
                    {
                        string sql = c.Get("text");
                        if (string.IsNullOrWhiteSpace(sql)) return Bad("text");
                        _db.Query(sql, r);
                        return r.Done();
                    }

                // ---- files and firmware ----
                case "DISK_INFO": case "FILE_LIST": case "FILE_INFO": case "FILE_MD5": case "FILE_READ": case "FILE_WRITE": case "FILE_DEL":
                case "UPDATE_FIRMWARE":
                    return FileCommand(c, r);
            }
            return Reply.Error(2, "Unknown instruction " + n);
        }

        string Key(string key, Reply r)
        {
            if (Array.IndexOf(Keys, key) < 0) return Reply.Error(3, "INVALID_KEY");
            switch (key)
            {
                case "LEFT": _cursorBin = Math.Max(0, _cursorBin - 1); break;
                case "RIGHT": _cursorBin = Math.Min(LiveBins - 1, _cursorBin + 1); break;
                case "UP": _menu = (_menu + 3) % 4; break;
                case "DOWN": _menu = (_menu + 1) % 4; break;
                case "F1": case "F2": case "F3": _page = key[1] - '1'; break;
                case "F4": _page = 3; _dataType = DT_MAXMIN; break;   // page 4: the max/min view, chosen only on the keypad
                case "OK": _page = _menu; break;
                case "HOME": case "BACK": _menu = 0; _page = 0; break;
                case "PRINTSCREEN": SaveScreenshot(); break;
            }
            return r.Done();
        }

        /// <summary>A key pressed on the meter itself (a line typed on the stand-in's console): START and STOP start and
        /// stop logging in the data type the meter is in; the others act as the KEY command's.</summary>
        public string Press(string key)
        {
            if (key == "START")
            {
                if (_logging) return "already logging";
                if (!_probe) return "no probe connected";
                StartLogging(null);
                return "measure " + _measId + " started";
            }
            if (key == "STOP")
            {
                if (!_logging) return "not logging";
                StopLogging("measurement stopped");
                return "measure " + _measId + " stopped";
            }
            if (Array.IndexOf(Keys, key) < 0) return "keys: START STOP " + string.Join(" ", Keys);
            Key(key, Reply.Ok("KEY"));
            return key + " pressed";
        }

        // ---------------- field model ----------------

        static readonly double[] LineHz = { 16.7, 50, 150, 250, 20e3, 150e3 };
        static readonly double[] LineAmp = { 0.25, 1, 0.35, 0.18, 0.08, 0.05 };
        const int LiveBins = 400, LogBins = 100;

        int ProbeType { get { int t; return _probeSerial != null && _probeSerial.Length >= 6 && int.TryParse(_probeSerial.Substring(4, 2), out t) ? t : 0; } }
        double Base { get { return _field == FIELD_E ? 3.0 : 0.2; } }             // V/m or µT
        static double LimitValue(int field) { return field == FIELD_H ? 1.0 : 28.0; }
        static double Secs(DateTime t) { return (t - new DateTime(2000, 1, 1)).TotalSeconds; }
        static double GainFactor(int level) { return level == 1 ? 10 : 1; }
        double FullScale(int level) { return Base * (level == 1 ? 1.3 : 400); }
        double Sensitivity(int axis) { return 1 + 0.01 * ((_probeSerial.Sum(ch => ch) >> axis) % 5); }
        double FactoryOffset(int g, int a) { return (0.4 + 0.3 * a) * (a == 1 ? -1 : 1) * (g + 1); }
        double Offset(int g, int a)
        {
            double start = _autozeroed ? 0.02 * (a - 1) * (g + 1) : FactoryOffset(g, a);
            return R6(start + 0.01 * Math.Min(60, (DateTime.Now - _zeroedAt).TotalMinutes) * (a + 1) * (g + 1));
        }
        string Triple(Func<int, double> f) { return string.Join(";", Enumerable.Range(0, 3).Select(a => Reply.Fx(R6(f(a))))); }

        /// <summary>0 never started, 1 running (3 s), 2 done; the probe offsets are zeroed and stored when it ends.</summary>
        int Autozero(DateTime start)
        {
            if (start == DateTime.MinValue) return 0;
            if ((DateTime.Now - start).TotalSeconds < 3) return 1;
            if (_zeroedAt < start.AddSeconds(3))
            {
                _zeroedAt = start.AddSeconds(3);
                _autozeroed = true;
                for (int g = 0; g < GainCount; g++) for (int a = 0; a < 3; a++) _offsetRead[g, a] = Offset(g, a);
            }
            return 2;
        }

        /// <summary>Rounds to 6 significant digits (values are sent in fixed point).</summary>
        public static double R6(double d)
        {
            if (d == 0 || double.IsNaN(d) || double.IsInfinity(d)) return 0;
            int digits = 5 - (int)Math.Floor(Math.Log10(Math.Abs(d)));
            return digits < 0 ? Math.Round(d / Math.Pow(10, -digits)) * Math.Pow(10, -digits) : Math.Round(d, Math.Min(digits, 15));
        }

        class FieldState
        {
            public double Total, Static, Noise, Peak;
            public double[] Dir = new double[3], Lines = new double[LineHz.Length];
            public int Level;
            public bool Overrange;
            public double Axis(int a) { return Total * Dir[a]; }
        }

        /// <summary>The field at a time: mains-related lines and RF carriers that breathe slowly, high-passed by
        /// the filter, cut by the span, chosen by the filtering (static/variable), plus a noise floor set by the gain.</summary>
        FieldState Model(DateTime when)
        {
            double t = Secs(when);
            var m = new FieldState();
            double level = Base * (1 + 0.25 * Math.Sin(2 * Math.PI * t / 41) + 0.1 * Math.Sin(2 * Math.PI * t / 6.3));
            bool variable = _filtering >= 2, stat = _filtering == 1 || _filtering == 3;
            double power = 0;
            for (int i = 0; i < LineHz.Length; i++)
            {
                double f = LineHz[i], q = f / _filter;
                double hp = q * q / Math.Sqrt(1 + q * q * q * q);
                m.Lines[i] = variable && f <= _span * 1000.0 ? level * LineAmp[i] * hp : 0;
                power += m.Lines[i] * m.Lines[i];
            }
            m.Static = stat ? (_field == FIELD_E ? 120 : 45) * (1 + 0.02 * Math.Sin(t / 97)) : 0;
            double rms = Math.Sqrt(power + m.Static * m.Static);
            m.Level = _gainLevel >= 0 ? _gainLevel : (rms < 0.9 * FullScale(1) ? 1 : 0);
            m.Noise = Base * (m.Level == 1 ? 0.002 : 0.015) * (0.8 + 0.4 * _rnd.NextDouble());
            m.Total = Math.Sqrt(rms * rms + m.Noise * m.Noise);
            m.Overrange = m.Total > FullScale(m.Level);
            m.Peak = Math.Sqrt(2) * m.Total * (1.02 + 0.05 * _rnd.NextDouble());
            double th = 0.95 + 0.2 * Math.Sin(t / 23), ph = 0.6 + 0.3 * Math.Sin(t / 31);
            m.Dir[0] = Math.Sin(th) * Math.Cos(ph); m.Dir[1] = Math.Sin(th) * Math.Sin(ph); m.Dir[2] = Math.Cos(th);
            return m;
        }

        /// <summary>Mean RMS over the averaging interval before a time.</summary>
        double Average(DateTime when)
        {
            double s = 0;
            for (int k = 0; k < 10; k++) s += Model(when.AddSeconds(-k * _avgInterval / 10)).Total;
            return s / 10;
        }

        /// <summary>Spectrum of one axis (-1 = total) over 0..span in n bins, in the value's unit; noise jitter shrinks with averaging.</summary>
        double[] Spectrum(FieldState m, int axis, int n)
        {
            double bw = _span * 1000.0 / n, avgN = 1 << Math.Min(_fftAvg, 3);
            var p = new double[n];
            for (int k = 0; k < n; k++)
                p[k] = m.Noise * m.Noise / n * (1 + (_rnd.NextDouble() - 0.5) * 1.2 / Math.Sqrt(avgN));
            for (int i = 0; i < LineHz.Length; i++)
            {
                int k = (int)Math.Round(LineHz[i] / bw);
                if (k < n) p[k] += m.Lines[i] * m.Lines[i];
            }
            p[0] += m.Static * m.Static;
            double w = axis < 0 ? 1 : m.Dir[axis] * m.Dir[axis];
            return p.Select(v => R6(Math.Sqrt(v * w))).ToArray();
        }

        string AxisParam(Cmd c, out int axis)
        {
            string a = c.Get("fft_axis") ?? "t";
            axis = a == "x" ? 0 : a == "y" ? 1 : a == "z" ? 2 : -1;
            return a;
        }

        long NextTick()
        {
            _lastTick = Math.Max(_lastTick + 1, _up.ElapsedMilliseconds);
            return _lastTick;
        }

        int Unit { get { return _field == FIELD_E ? _unitE : _unitH; } }

        bool GainChanged(FieldState m)
        {
            bool changed = _gainLevel < 0 && m.Level != _lastAutoLevel;
            _lastAutoLevel = m.Level;
            return changed;
        }

        string Sample(Reply r)
        {
            var now = Now;
            var m = Model(now);
            double bw = _span * 1000.0 / LiveBins;
            r.T("field_type", _field).T("unit", Unit).T("value", R6(m.Total)).T("x", R6(m.Axis(0))).T("y", R6(m.Axis(1))).T("z", R6(m.Axis(2)))
             .T("avg", R6(Average(now))).T("peak", R6(m.Peak)).T("px", R6(m.Peak * m.Dir[0])).T("py", R6(m.Peak * m.Dir[1])).T("pz", R6(m.Peak * m.Dir[2]))
             .T("f_cursor", R6(_cursorBin * bw)).T("sys_tick", NextTick()).T("msg", "")
             .T("probe_gain_changed", GainChanged(m)).T("probe_overrange", m.Overrange);
            return r.Done();
        }

        string Fft(Cmd c, Reply r)
        {
            var now = Now;
            var m = Model(now);
            int axis;
            string a = AxisParam(c, out axis);
            double[] bins = Spectrum(m, axis, LiveBins);
            r.T("field_type", _field).T("unit", Unit)
             .Open("rms").T("avg", R6(Average(now))).T("t", R6(m.Total)).T("x", R6(m.Axis(0))).T("y", R6(m.Axis(1))).T("z", R6(m.Axis(2))).Close("rms")
             .Open("peak").T("t", R6(m.Peak)).T("x", R6(m.Peak * m.Dir[0])).T("y", R6(m.Peak * m.Dir[1])).T("z", R6(m.Peak * m.Dir[2])).Close("peak")
             .T("cursor_hz", R6(_cursorBin * _span * 1000.0 / LiveBins))
             .Open("probe").T("overrange", m.Overrange).T("gain_changed", GainChanged(m)).Close("probe")
             .Open("fft").T("axis", a).Open("span_hz").T("start", 0).T("end", _span * 1000L * (LiveBins - 1) / LiveBins).Close("span_hz")   // the last bin's frequency
             .T("bins", string.Join(";", bins.Select(Reply.Fx))).Close("fft")
             .T("sys_tick", NextTick());
            return r.Done();
        }

        string Status(Reply r)
        {
            return r.T("probe_connected", _probe).T("probe_serial", _probe ? _probeSerial : "").T("is_logging", _logging).T("sample_engine_running", _probe)
                .T("low_power", false).T("avg_interval_sec", _avgInterval).T("avg_type", _avgType).T("data_type", _dataType)
                .T("log_interval_sec", _logInterval).T("measurement_time_sec", 0)
                .T("ellapsed_measure_sec", _logging ? (long)(DateTime.Now - _logStart).TotalSeconds : 0).T("display_units", Unit)
                .T("gain", _gainLevel).T("filter", _filter).T("span", _span).T("ref_limit", _refLimit).T("fft_avg", _fftAvg)
                .T("spatial_avg", _samplingMode).T("work_freq_hz", 50L).T("correction_factor_on", false).T("calc_limit_use_lowest", false)
                .T("limit_is_calculated", false).T("field_stat_var", _filtering).T("field_type", _field)
                .T("max_hold_seconds", (double)(long)(DateTime.Now - _maxHoldFrom).TotalSeconds).Done();
        }

        // ---------------- logging ----------------

        void StartLogging(string name)
        {
            DateTime now = Now;
            _measId = _db.Insert("INSERT INTO Measures (name, date_time, gps, avg_interval_sec, avg_type, log_interval_sec, data_type, field,"
                + " wait_before_start_sec, ref_limit_id, unit_id, probe_id, filter, span, is_max_hold, gain_mode, gain_value, correction_freq,"
                + " sampling_mode, sw_ref_limit_use_low, sw_ref_limit_value, sw_ref_limit_inst_val, correction_on, is_fast_rms, field_type,"
                + " sw_ref_limit_value_converted, sw_ref_level_unit) VALUES (@p0,@p1,0,@p2,@p3,@p4,@p5,@p6,0,@p7,@p8,@p9,@p10,@p11,0,@p12,@p13,-1,"
                + "@p14,0,@p15,@p16,0,0,@p17,@p15,@p8)",
                "", now, (long)_avgInterval, _avgType, _logInterval, _dataType, _field, _refLimit, Unit, _probeId, _filter, _span * 1000L,   // stored in Hz: the reader scales its chart and f by it
                _gainLevel < 0 ? 2 : _gainLevel, _gainLevel, _samplingMode, LimitValue(_field), R6(LimitValue(_field) * Math.Sqrt(2)), _filtering);
            _db.Exec("UPDATE Measures SET name = @p1 WHERE id = @p0", _measId, string.IsNullOrEmpty(name) ? "MEAS" + _measId.ToString("0000") : name);
            _db.Exec("UPDATE Probes SET measure_count = measure_count + 1 WHERE id = @p0", _probeId);
            _logging = true;
            _window.Clear();
            _logStart = DateTime.Now;
            _logNext = _logStart.AddSeconds(_logInterval);
            Log("measure " + _measId + " started");
        }

        void StopLogging(string why)
        {
            _logging = false;
            Log(why + " (measure " + _measId + ")");
        }

        /// <summary>Periodic work: one Samples row per log interval while logging (spectrum measurements: one
        /// row per bin with f = Hz and a summary row with f = -1; FFT: one spectrum, then logging stops), battery, device-on time.</summary>
        public void Tick()
        {
            DateTime now = DateTime.Now;     // the log schedule runs on real time, the samples carry the device clock
            if (_logging && _logNext <= now)
            {
                _db.Exec("BEGIN");
                try
                {
                    for (int guard = 0; _logging && _logNext <= now && guard < 50; guard++)
                    {
                        DateTime at = _logNext + _clockOffset;
                        var m = Model(at);
                        if (_dataType == DT_FFT || _dataType == DT_FREQLOG)
                        {
                            double[] bins = Spectrum(m, -1, _dataType == DT_FFT ? LiveBins : LogBins);   // an FFT measurement at the live resolution
                            for (int k = 0; k < bins.Length; k++)
                                AddSample(m.Dir, bins[k], false, k * _span * 1000.0 / bins.Length, bins[k] * Math.Sqrt(2));
                        }
                        AddSample(m.Dir, m.Total, true, _dataType == DT_TIME ? 0 : -1, m.Peak);
                        if (_dataType == DT_FFT) StopLogging("spectrum saved");   // an FFT measurement holds one spectrum
                        _logNext = _logNext.AddSeconds(_logInterval);
                    }
                }
                finally { _db.Exec("COMMIT"); }
                if (_logging && _logNext <= now) _logNext = now.AddSeconds(_logInterval);   // far behind: skip ahead
            }
            double dt = (DateTime.Now - _lastOnCount).TotalSeconds;
            if (dt >= 10)
            {
                _lastOnCount = DateTime.Now;
                _db.Count("device_on_seconds", (long)dt, Now);
                bool wasFull = _chargeMah >= CapacityMah;
                _chargeMah = Math.Min(CapacityMah, _chargeMah + dt * 0.5);
                if (!wasFull && _chargeMah >= CapacityMah) _db.Count("battery_full_charge", 1, Now);
            }
        }

        /// <summary>One Samples row. The totals are the lengths of the stored (rounded) axes, as the PC checks them;
        /// a running row's t_avg is the quadratic mean of the logged t over the averaging interval (sliding), else t.</summary>
        void AddSample(double[] dir, double t, bool running, double f, double peak)
        {
            double[] a = dir.Select(d => R6(t * d)).ToArray(), p = dir.Select(d => R6(peak * d)).ToArray();
            t = Math.Sqrt(a.Sum(v => v * v));
            double tAvg = t;
            if (running)
            {
                _window.Enqueue(t);
                while (_window.Count > Math.Max(1, (int)((long)_avgInterval / _logInterval))) _window.Dequeue();
                tAvg = Math.Sqrt(_window.Average(v => v * v));
            }
            _lastSampleId = _db.Insert("INSERT INTO Samples (meas_id, x, y, z, gps_id, t, t_avg, f, t_p, px, py, pz) VALUES (@p0,@p1,@p2,@p3,0,@p4,@p5,@p6,@p7,@p8,@p9,@p10)",
                _measId, a[0], a[1], a[2], t, tAvg, R6(f), Math.Sqrt(p.Sum(v => v * v)), p[0], p[1], p[2]);
        }

        /// <summary>A new link (the PC's first command on a connection).</summary>
        public void Connected() { _db.Count("usb_connected", 1, Now); }

        /// <summary>Called by the server when the device comes back after a nap, reset or firmware burn.</summary>
        public void Woke()
        {
            bool reboot = RebootAfterOffline;
            OfflineSeconds = 0;
            RebootAfterOffline = false;
            if (reboot) Boot(); else Log("awake");
        }
    }
}
