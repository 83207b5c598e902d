/*
 * Checks the Smp2Commands protocol layer: commands serialize to fixed XML frames ending in an MD5,
 * and Reply.GetLastReplyFromCharArray takes the last reply frame in a buffer, checks its MD5 and
 * types it by its instruction. Frame, Result and Parse build correctly signed reply frames, so
 * each test supplies only the fields of one result. The tests then pin each reply type's parsing
 * rules: XML names that differ from field names, defaults for missing fields, how flags and lists
 * are read, and which malformed input throws or yields nothing.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ProbeSpecs;
using Smp2Commands;
using Xunit;

namespace SMP2reader.Tests
{
    public class CommandsTests
    {
        /// <summary>
        /// Every frame starts with this declaration, and Frame hashes from it on, so the MD5 covers
        /// it as well.
        /// </summary>
        const string DECL = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";

        // A reply frame as the meter sends it: MD5 over everything before <md5>.
        static string Frame(string body)
        {
            string head = DECL + "<reply>" + body;
            using (MD5 md5 = MD5.Create())
            {
                // BitConverter gives pairs such as "AB-CD-..."; dropping the dashes leaves 32
                // uppercase hex digits, while the literal frames below use lowercase, so the
                // parser is expected to accept either case.
                string hex = BitConverter.ToString(md5.ComputeHash(Encoding.ASCII.GetBytes(head))).Replace("-", "");
                return head + "<md5>" + hex + "</md5></reply>";
            }
        }

        /// <summary>
        /// Typed replies carry their fields inside &lt;result&gt; next to &lt;instruction&gt;;
        /// error replies use &lt;error&gt; instead.
        /// </summary>
        static string Result(string instruction, string data)
        {
            return Frame("<result><instruction>" + instruction + "</instruction>" + data + "</result>");
        }

        /// <summary>
        /// Asserts the conversion to T, so an instruction that maps to another reply type fails the
        /// test here rather than returning null.
        /// </summary>
        static T Parse<T>(string instruction, string data) where T : Reply
        {
            T typed;
            Assert.True(Reply.GetLastReplyFromCharArray(Result(instruction, data)).GetTypedResult(out typed));
            return typed;
        }

        /// <summary>
        /// These literals pin the exact serialization: instruction, then timeout_msec, then
        /// optional params, then a lowercase MD5; any change to element order, whitespace or
        /// escaping changes the hash and breaks them.
        /// </summary>
        [Fact]
        public void CommandFramesCarryTheirMd5()
        {
            Assert.Equal(DECL + "<cmd><instruction>GET_TIME</instruction><timeout_msec>1000</timeout_msec><md5>76539679fe0d780266df29a387440467</md5></cmd>",
                new CommandGetTime(1000).ToString());
            // The '<' in the query text must appear as &lt; in the frame, or the command would not
            // be well-formed XML.
            Assert.Equal(DECL + "<cmd><instruction>QUERY</instruction><timeout_msec>3000</timeout_msec><params><text>SELECT * FROM Snapshots as Snapshots WHERE id &lt;42 ORDER BY Snapshots.id DESC LIMIT 75</text></params><md5>d40d7fbc86d379732a3064c3c0dc497a</md5></cmd>",
                new CommandQuery("SELECT * FROM Snapshots as Snapshots WHERE id <42 ORDER BY Snapshots.id DESC LIMIT 75", 3000).ToString());
        }

        /// <summary>
        /// Leading junk, an earlier complete frame and trailing CR, LF and NUL characters must not
        /// stop the last frame from being taken, and a frame whose MD5 does not match gives null
        /// rather than an exception.
        /// </summary>
        [Fact]
        public void RepliesAreTakenOrRefused()
        {
            // result reply (protocol.md literal), after noise and an older frame
            Reply r = Reply.GetLastReplyFromCharArray("junk" + Result("GET_SAMPLE", "") + DECL + "<reply><result><instruction>GET_TIME</instruction><local_time>2024-05-17 14:03:09</local_time></result><md5>8b835d04a3f6d91ce4a5f458f2d3d67a</md5></reply>\r\n\0\0");
            ReplyGetTime time;
            Assert.True(r.GetTypedResult(out time));
            Assert.Equal("2024-05-17 14:03:09", time.local_time);

            // error reply: taken, whatever was asked
            string msg;
            // An error reply names no instruction and comes back as ReplyError whatever was sent;
            // its code stays a string, "28".
            r = Reply.GetLastReplyFromCharArray(DECL + "<reply><error><code>28</code><msg>No probe connected</msg></error><md5>10868e4fe5067d0e0ef2a60681deb055</md5></reply>");
            Assert.True(r.IsErrorReply(out msg));
            Assert.Equal("No probe connected", msg);
            Assert.Equal("28", ((ReplyError)r).error_code);

            // wrong MD5: refused
            Assert.Null(Reply.GetLastReplyFromCharArray(Result("GET_TIME", "<local_time>2024-05-17 14:03:09</local_time>").Replace("<local_time>2024", "<local_time>2025")));

            // reply to another instruction: typed as that one, not as the one asked for
            r = Reply.GetLastReplyFromCharArray(Result("INFO_CFG", "<local_time>x</local_time>"));
            // The INFO_CFG frame carries a local_time element, yet it is typed by its instruction
            // alone, so the ReplyGetTime conversion fails.
            Assert.False(r.GetTypedResult(out time));
            Assert.IsType<ReplyInfoConfig>(r);
            Assert.False(Reply.XmlMatchesReplyType(r.xml_doc, typeof(ReplyGetTime)));
        }

        /// <summary>
        /// Each reply class reads its own element names, which can differ from its field names:
        /// SET_UI_CURSOR's cursor_bin fills selected_bin, and field_type fills selected_field.
        /// </summary>
        [Fact]
        public void ReplyGenericArgumentsMatchTheirOwnInstruction()
        {
            Assert.Equal(3, Parse<ReplyBeep>("BEEP", "<num_beeps>3</num_beeps>").num_beeps);
            Assert.Equal(12, Parse<ReplySetUiCursor>("SET_UI_CURSOR", "<cursor_bin>12</cursor_bin>").selected_bin);
            Assert.Equal("VARIABLE", Parse<ReplyFilteringSet>("SET_FIELD_STATIC_VARIABLE", "<field_type>VARIABLE</field_type>").selected_field);
            Assert.Equal("12:00", Parse<ReplyExp400kRecalculateGain>("EXP400K_RECALC_GAIN", "<recalc_time>12:00</recalc_time>").recalc_time);
            Assert.Equal(2f, Parse<ReplyExp400kSetOffsetBoard>("EXP400K_OFFSET_BOARD_SET", "<x>2</x>").x);
        }

        [Fact]
        public void SystemAndProbeInfoAreParsed()
        {
            ReplyInfoSystem sys = Parse<ReplyInfoSystem>("INFO_SYSTEM",
                "<device>SMP2</device><comm_buffer_size>4957</comm_buffer_size><firmware_version>1.50.0</firmware_version><serial_device>23WP1234</serial_device><hardware_version>23</hardware_version>");
            Assert.Equal(4957, sys.comm_buffer_size);
            Assert.Equal("1.50.0", sys.firmware_version);
            Assert.Equal("23WP1234", sys.device_serial);
            // The reply has no EEPROM data version, so the field keeps -1.
            Assert.Equal(-1, sys.eeprom_data_version);

            // The limits text is split on ';' with spaces tolerated, and the item that does not
            // parse, "x", is dropped, leaving 3 and 7.
            ReplyProbeInfo probe = Parse<ReplyProbeInfo>("PROBE_INFO", "<probe><serial>19WP1500</serial><limits>3; 7;x</limits></probe>");
            Assert.Equal("19WP1500", probe.serial);
            Assert.Equal(new[] { 3, 7 }, probe.limits.Select(l => (int)l).ToArray());
            // a PROBE_INFO reply without <probe> throws
            Assert.ThrowsAny<Exception>(() => Reply.GetLastReplyFromCharArray(Result("PROBE_INFO", "<serial>1</serial>")));
        }

        [Fact]
        public void LiveSamplesAreParsed()
        {
            // GET_SAMPLE uses flat names: value fills rms_total, x fills rms_x, and a
            // probe_overrange of 2 still reads as true.
            ReplyProbeSampleGet s = Parse<ReplyProbeSampleGet>("GET_SAMPLE",
                "<value>1.25</value><x>0.5</x><sys_tick>77</sys_tick><probe_overrange>2</probe_overrange>" +
                "<gps_lat_deg>41.5</gps_lat_deg><gps_lon_deg>2.1</gps_lon_deg><gps_pdop>1.2</gps_pdop>" +
                "<fft><axis>x</axis><p><f>10</f><v>1</v></p><p><f>20</f><v>2</v></p></fft>");
            Assert.Equal(1.25f, s.rms_total);
            Assert.Equal(0.5f, s.rms_x);
            Assert.Equal(77L, s.sys_tick);
            Assert.True(s.probe_overrange);
            // No cursor element was sent, so f_cursor_hz keeps -1.
            Assert.Equal(-1f, s.f_cursor_hz);
            Assert.False(s.has_gps_info);   // gps_height missing
            Assert.True(s.has_fft);

            // GET_FFT nests the same kinds of data in groups (rms/t, peak/x, probe/overrange);
            // here lat, long, pdop and height are all present, so has_gps_info is true.
            ReplyFftGet f = Parse<ReplyFftGet>("GET_FFT",
                "<rms><t>2.5</t></rms><peak><x>3</x></peak><probe><overrange>0</overrange><gain_changed>1</gain_changed></probe>" +
                "<gps><lat>41.5</lat><long>2.1</long><pdop>1.2</pdop><height>100</height></gps><sys_tick>1500</sys_tick>");
            Assert.Equal(2.5f, f.rms_total);
            Assert.Equal(3f, f.peak_x);
            Assert.False(f.probe_overrange);
            Assert.True(f.probe_gain_changed);
            Assert.True(f.has_gps_info);
            Assert.Equal(1500L, f.sys_tick);

            // FFT bins are all or nothing, spread over the span
            Func<string, int> bins = b =>
            {
                System.Collections.Generic.Dictionary<double, double> pairs;
                // Each call builds a GET_FFT with a 0 to 1000 Hz span and the given ';' list, and
                // counts the frequency/value pairs produced.
                Parse<ReplyFftGet>("GET_FFT", "<unit>0</unit><fft><axis>x</axis><span_hz><start>0</start><end>1000</end></span_hz><bins>" + b + "</bins></fft>")
                    .spectrum.GetFreqValuePairs(out pairs);
                return pairs.Count;
            };
            Assert.Equal(3, bins("1;2;3"));
            // A single bad bin drops all three, unlike the PROBE_INFO limits, where only the bad
            // item is dropped.
            Assert.Equal(0, bins("1;2;x"));
        }

        [Fact]
        public void MeasureStatusIsParsed()
        {
            ReplyMeasureStatus st = Parse<ReplyMeasureStatus>("MEASURE_STATUS",
                "<probe_connected>0</probe_connected><probe_serial>19WP1500</probe_serial><is_logging>false</is_logging><filter>25</filter><span>400</span><fft_avg>1</fft_avg>");
            Assert.Equal(string.Empty, st.probe_serial);   // not read while no probe is connected
            Assert.True(st.is_logging);                    // only "0" is false
            // No gain element was sent, so probe_gain keeps -2.
            Assert.Equal(-2, st.probe_gain);
            // Numeric codes map to enum members: filter 25 to hz25, span 400 to SP400kHz, fft_avg
            // 1 to low.
            Assert.Equal(WP10_common.Filter.hz25, st.probe_filter);
            Assert.Equal(Probes.Span.SP400kHz, st.probe_span);
            Assert.Equal(WP10_common.FFTAvg.low, st.FFTavg);
        }

        [Fact]
        public void QueryAndFileRepliesAreParsed()
        {
            // Both "row" and "ROW" count as rows, and the columns are the union of their fields in
            // first-seen order; the second row has no file_name, so its cell is DBNull.
            ReplyQuery q = Parse<ReplyQuery>("QUERY",
                "<row><id>41</id><file_name>a&amp;b</file_name></row><ROW><id>40</id><sample_id>0</sample_id></ROW>");
            Assert.Equal(2, q.num_rows);
            Assert.Equal(new[] { "id", "file_name", "sample_id" }, q.result_table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName).ToArray());
            // The cell keeps the escaped text a&amp;b rather than the decoded a&b.
            Assert.Equal("a&amp;b", q.result_table.Rows[0]["file_name"]);
            Assert.Equal(DBNull.Value, q.result_table.Rows[1]["file_name"]);

            ReplyFileList l = Parse<ReplyFileList>("FILE_LIST",
                "<path>/</path><folder>CAPTURES</folder><file><name>LOG.TXT</name><size>3</size></file><file><name>SMP2_DB.SL3</name></file>");
            Assert.Equal("/", l.listed_path);
            Assert.Equal(new[] { "CAPTURES" }, l.folders);
            Assert.Equal(new[] { "LOG.TXT", "SMP2_DB.SL3" }, l.files);

            ReplyFileRead r = Parse<ReplyFileRead>("FILE_READ",
                "<file><name>CAPTURES/S1.BMP</name><file_size_bytes>10</file_size_bytes><data_start_ptr>4</data_start_ptr><data_size_bytes>3</data_size_bytes><data_b64>AQID</data_b64></file>");
            Assert.Equal("CAPTURES/S1.BMP", r.file_name);
            Assert.Equal(4L, r.data_start_ptr);
            Assert.Equal(new byte[] { 1, 2, 3 }, r.data_as_bytes);
            // Only 3 bytes were read, starting at offset 4 of a 10-byte file; 4 + 3 = 7 is less
            // than 10, so the file is not complete.
            Assert.False(r.full_file_retrieved);
        }
    }
}
