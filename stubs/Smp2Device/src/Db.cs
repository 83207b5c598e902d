// Stand-in for the SMP2 meter (no real meter exists here): its SQLite database smp2_db.sl3 with the
// tables the PC program queries (gaps/protocol.md §3.4), QUERY answered as <row> elements (§3.1).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Microsoft.Data.Sqlite;

namespace Smp2Device
{
    class Db : IDisposable
    {
        public const string FileName = "smp2_db.sl3";
        readonly SqliteConnection _conn;

        const string Schema = @"
CREATE TABLE IF NOT EXISTS Conf (param TEXT PRIMARY KEY, setting TEXT);
CREATE TABLE IF NOT EXISTS StatsCount (concept TEXT PRIMARY KEY, amount INT, first_updated DATETIME, last_updated DATETIME);
CREATE TABLE IF NOT EXISTS Measures (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL, date_time DATETIME, gps INT,
 avg_interval_sec INT, avg_type INT, log_interval_sec REAL, data_type INT, field INT, wait_before_start_sec INT, ref_limit_id INT,
 unit_id INT, probe_id INT, filter INT, span INT, is_max_hold INT, gain_mode INT, gain_value INT, correction_freq INT,
 sampling_mode INT, sw_ref_limit_use_low INT, sw_ref_limit_value REAL, sw_ref_limit_inst_val REAL, correction_on INT,
 is_fast_rms INT, field_type INT, sw_ref_limit_value_converted REAL, sw_ref_level_unit INT);
CREATE TABLE IF NOT EXISTS Probes (id INTEGER PRIMARY KEY AUTOINCREMENT, serial TEXT, date_last_seen DATETIME, date_first_seen DATETIME,
 connection_count INT, measure_count INT, connected_time_sec INT, type INT, probe_profile_id INT, version INT, class INT);
CREATE TABLE IF NOT EXISTS MeasureStats (stat_id INTEGER PRIMARY KEY AUTOINCREMENT, meas_id INT, rms_max REAL, rms_min REAL,
 rms_avg_max REAL, p_max REAL, p_min REAL, limit_instant_max_pc REAL, gps_count INT, gps_lowest_id INT, gps_best_sample_id INT,
 sample_count INT, sample_lowest_id INT);
CREATE TABLE IF NOT EXISTS Samples (id INTEGER PRIMARY KEY AUTOINCREMENT, meas_id INT, x REAL, y REAL, z REAL, gps_id INT, t REAL,
 t_avg REAL, f REAL, t_p REAL, px REAL, py REAL, pz REAL);
CREATE INDEX IF NOT EXISTS SamplesByMeasure ON Samples(meas_id);
CREATE TABLE IF NOT EXISTS GpsSamples (id INTEGER PRIMARY KEY AUTOINCREMENT, la REAL, lo REAL, h REAL, pdop REAL);
CREATE TABLE IF NOT EXISTS Snapshots (id INTEGER PRIMARY KEY AUTOINCREMENT, sample_id INT, date_taken DATETIME, file_name TEXT);
CREATE TABLE IF NOT EXISTS ChargeInfo (unix_time INT, est_capacity_mAh INT, trusted_charge INT, monitor_mAh INT,
 charge_from_volt INT, is_plugged INT, voltage_mV INT);
CREATE TABLE IF NOT EXISTS MeasureProfile (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, data_type INT, avg_interval_sec INT,
 log_interval_sec REAL, measurement_time_sec INT);";

        /// <summary>Settings the device keeps in Conf (the PC reads them; RELOAD_DB_MEAS_CONF re-reads them).</summary>
        static readonly string[,] ConfDefaults = {
            { "db_version", "8" }, { "data_display_unit_E", Device.UNIT_E.ToString() }, { "data_display_unit_H", Device.UNIT_H.ToString() },
            { "off_after_measure", "0" }, { "prnscr_last_sample", "1" }, { "save_axes", "1" }, { "save_measure_name", "1" },
            { "gps_on_at_startup", "0" }, { "gps_display_format", "0" }, { "lcd_auto_adjust", "1" }, { "lcd_manual_level", "80" },
            { "screensaver_delay_sec", "1800" }, { "auto_turn_off_delay_sec", "0" }, { "alarm_is_on", "0" },
            { "alarm_E_Vm_x_100", "2800" }, { "alarm_E_disp_units", Device.UNIT_E.ToString() }, { "alarm_H_uT_x_100", "2000" },
            { "alarm_H_disp_units", Device.UNIT_H.ToString() }, { "data_field", "0" }, { "exboard_baudrate", "4000000" },
            { "exp400_filter", "10" }, { "exp400_sel_axis", "0" }, { "exp400_avg", "0" }, { "exp400_span", "400" },
            { "exp400_window", "0" }, { "zero_base_plots", "1" }, { "graph_timespan_sec", "360" }, { "sampling_mode", "0" },
            { "cursor_bin_num", "200" }, { "date_string_format", "0" }, { "fft_can_display_all_axis", "0" } };

        static readonly string[] Concepts = { "system_init", "system_off", "device_on_seconds", "probe_connected",
            "usb_connected", "low_battery_pow_off", "battery_full_charge" };

        public Db(string path, DateTime now)
        {
            _conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
            _conn.Open();
            Exec(Schema);
            for (int i = 0; i < ConfDefaults.GetLength(0); i++)
                Exec("INSERT OR IGNORE INTO Conf (param, setting) VALUES (@p0, @p1)", ConfDefaults[i, 0], ConfDefaults[i, 1]);
            foreach (string c in Concepts)
                Exec("INSERT OR IGNORE INTO StatsCount (concept, amount, first_updated, last_updated) VALUES (@p0, @p1, @p2, @p2)",
                    c, c == "system_init" ? 1 : 0, now);
        }

        public void Dispose() { _conn.Dispose(); }

        SqliteCommand Command(string sql, object[] args)
        {
            var cmd = _conn.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
            {
                object a = args[i];
                if (a is DateTime) a = Reply.Fmt(a);
                cmd.Parameters.AddWithValue("@p" + i, a ?? DBNull.Value);
            }
            return cmd;
        }

        public int Exec(string sql, params object[] args)
        {
            using (var cmd = Command(sql, args)) return cmd.ExecuteNonQuery();
        }

        public long Insert(string sql, params object[] args)
        {
            Exec(sql, args);
            return Long("SELECT last_insert_rowid()");
        }

        public long Long(string sql, params object[] args)
        {
            using (var cmd = Command(sql, args))
            {
                object o = cmd.ExecuteScalar();
                return o == null || o is DBNull ? -1 : Convert.ToInt64(o, CultureInfo.InvariantCulture);
            }
        }

        public List<object[]> Rows(string sql, params object[] args)
        {
            var rows = new List<object[]>();
            using (var cmd = Command(sql, args))
            using (var rd = cmd.ExecuteReader())
                while (rd.Read())
                {
                    var row = new object[rd.FieldCount];
                    rd.GetValues(row);
                    rows.Add(row);
                }
            return rows;
        }

        public string Conf(string param, string def)
        {
            var r = Rows("SELECT setting FROM Conf WHERE param = @p0", param);
            return r.Count > 0 && !(r[0][0] is DBNull) ? Convert.ToString(r[0][0], CultureInfo.InvariantCulture) : def;
        }

        public int ConfInt(string param, int def)
        {
            int v;
            return int.TryParse(Conf(param, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : def;
        }

        public void SetConf(string param, object value)
        {
            Exec("INSERT OR REPLACE INTO Conf (param, setting) VALUES (@p0, @p1)", param, Reply.Fmt(value));
        }

        public void Count(string concept, long add, DateTime now, bool replace = false)
        {
            Exec("UPDATE StatsCount SET amount = " + (replace ? "@p1" : "amount + @p1") + ", last_updated = @p2 WHERE concept = @p0",
                concept, add, now);
        }

        /// <summary>The QUERY command: runs the statement(s) and writes the first result set as rows,
        /// every column in every row, NULL as an empty element. Throws SqliteException on failure.</summary>
        public void Query(string sql, Reply r)
        {
            using (var cmd = _conn.CreateCommand())
            {
                cmd.CommandText = sql;
                using (var rd = cmd.ExecuteReader())
                {
                    bool done = false;
                    do
                    {
                        if (done || rd.FieldCount == 0) continue;
                        var names = new string[rd.FieldCount];
                        for (int i = 0; i < names.Length; i++) names[i] = XmlConvert.EncodeLocalName(rd.GetName(i));
                        while (rd.Read())
                        {
                            r.Open("row");
                            for (int i = 0; i < names.Length; i++) r.T(names[i], Cell(rd.GetValue(i)));
                            r.Close("row");
                        }
                        done = true;
                    } while (rd.NextResult());
                }
            }
        }

        static object Cell(object v)
        {
            if (v is DBNull) return "";
            byte[] b = v as byte[];
            return b != null ? Convert.ToBase64String(b) : v;
        }

        /// <summary>Statistics of one measurement from its stored samples (spectrum measurements: the
        /// f = -1 summary rows); the MeasureStats row is rewritten. Null when the measure has no samples.
        /// There is no GPS: count 0 and ids -1, the PC's "no GPS" state.</summary>
        public object[] Stats(long measId, double limitValue)
        {
            var all = Rows("SELECT COUNT(*), MIN(id) FROM Samples WHERE meas_id = @p0", measId)[0];
            if (Convert.ToInt64(all[0]) == 0) return null;
            long spectral = Long("SELECT COUNT(*) FROM Samples WHERE meas_id = @p0 AND f < 0", measId);
            var v = Rows("SELECT MAX(t), MIN(t), AVG(t), MAX(t_avg), MAX(t_p), MIN(t_p) FROM Samples WHERE meas_id = @p0"
                + (spectral > 0 ? " AND f < 0" : ""), measId)[0];
            double rmsMax = Convert.ToDouble(v[0]);
            double pc = limitValue > 0 ? Device.R6(100.0 * rmsMax / limitValue) : -1;
            Exec("DELETE FROM MeasureStats WHERE meas_id = @p0", measId);
            Exec("INSERT INTO MeasureStats (meas_id, rms_max, rms_min, rms_avg_max, p_max, p_min, limit_instant_max_pc, gps_count,"
                + " gps_lowest_id, gps_best_sample_id, sample_count, sample_lowest_id) VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,0,-1,-1,@p7,@p8)",
                measId, v[0], v[1], v[3], v[4], v[5], pc, all[0], all[1]);
            return new object[] { rmsMax, Convert.ToDouble(v[1]), Convert.ToDouble(v[2]), Convert.ToDouble(v[3]),
                Convert.ToDouble(v[4]), Convert.ToDouble(v[5]), pc, Convert.ToInt64(all[0]), Convert.ToInt64(all[1]) };
        }
    }
}
