using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Smp;
using Smp2Commands;
using Xunit;

namespace SMP2reader.Tests
{
    /// <summary>
    /// The meter stand-in (stubs/Smp2Device, built by the solution) on a free loopback port with a
    /// fresh data folder, and SMP2 created on it as the program does, its device and probe info loaded.
    /// Killed at the end.
    /// </summary>
    public class MeterStandIn : IDisposable
    {
        public readonly int port;
        public readonly string data_dir, local_dir;
        public readonly SMP2 smp;
        private readonly string _dll;
        private Process _process;
        private readonly StringBuilder _output = new StringBuilder();

        public MeterStandIn() : this(null) { }

        // The runner holds pool threads of its own (tests and their tasks run on them): on a two-core machine Mono's
        // pool then starts with none free, and the program's workers and web requests wait for new ones.
        static MeterStandIn()
        {
            int workers, io;
            ThreadPool.GetMinThreads(out workers, out io);
            ThreadPool.SetMinThreads(Math.Max(workers, 8), Math.Max(io, 8));
        }

        /// <param name="probe">Serial of the probe the stand-in has connected; null: its default.</param>
        protected MeterStandIn(string probe)
        {
            // CodeBase, not Location: the runner shadow-copies the test assembly.
            _dll = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(MeterStandIn).Assembly.CodeBase).LocalPath),
                "../../../../../stubs/Smp2Device/bin/Debug/net10.0/Smp2Device.dll"));
            Assert.True(File.Exists(_dll), "stand-in not built: " + _dll);
            string root = Path.Combine(Path.GetTempPath(), "smp2dev_" + Guid.NewGuid().ToString("N"));
            data_dir = Path.Combine(root, "card");
            local_dir = Path.Combine(root, "local");
            Directory.CreateDirectory(local_dir);

            port = TestPorts.Free();

            try {
                Start(probe == null ? "" : "--probe " + probe);
                Environment.SetEnvironmentVariable("USB_VIRTUAL_COM_PORTS", "1FC9:807B=127.0.0.1:" + port);
                smp = new SMP2(local_dir);
                var connected = new ManualResetEvent(smp.comms.is_connected);
                smp.comms.OnConnectionStateChanged += (s, e) => { if (e.conn_status == ConnectionEventArgs.Status.Connected) connected.Set(); };
                Assert.True(connected.WaitOne(15000) || smp.comms.is_connected, "no connection: " + output);
                Assert.Equal("127.0.0.1:" + port, smp.comms.com_port_name);
                var loading = Stopwatch.StartNew();
                while (!smp.system.info_is_valid || !smp.probe.info_is_valid) {
                    Assert.True(loading.ElapsedMilliseconds < 20000, "device or probe info not loaded: " + output);
                    Thread.Sleep(100);
                }
            } catch {
                Dispose();                                            // xunit does not dispose a fixture whose constructor threw
                throw;
            }
        }

        private void Start(string options)
        {
            var info = new ProcessStartInfo("dotnet", "\"" + _dll + "\" --port " + port + " --data \"" + data_dir + "\" " + options) {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            _process = Process.Start(info);
            // Read on own threads: Mono's BeginOutputReadLine holds a pool thread for the process's life, and two
            // of them fill a two-core machine's pool, so that the program's web requests and workers wait.
            foreach (StreamReader reader in new[] { _process.StandardOutput, _process.StandardError })
                new Thread(() => { string line; while ((line = reader.ReadLine()) != null) lock (_output) _output.AppendLine(line); }) { IsBackground = true }.Start();
            var up = Stopwatch.StartNew();
            while (!Accepts()) {
                Assert.True(!_process.HasExited && up.ElapsedMilliseconds < 30000, "stand-in did not start: " + output);
                Thread.Sleep(100);
            }
        }

        /// <summary>The meter leaves (its process ends) and comes back on the same port and data, with these options.</summary>
        public void Restart(string options)
        {
            _process.Kill();
            _process.WaitForExit(5000);
            Start(options);
        }

        public string output { get { lock (_output) return _output.ToString(); } }

        private bool Accepts()
        {
            using (var client = new TcpClient()) {
                try { client.Connect(IPAddress.Loopback, port); return true; } catch (SocketException) { return false; }
            }
        }

        public void Dispose()
        {
            if (smp != null) smp.comms.Disable();
            try { if (!_process.HasExited) { _process.Kill(); _process.WaitForExit(5000); } } catch (InvalidOperationException) { }
            try { Directory.Delete(Path.GetDirectoryName(data_dir), true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }

    /// <summary>The stand-in with a WP15 (DC, tri-axial) probe, the one probe the live-tab zero button serves.</summary>
    public class Wp15MeterStandIn : MeterStandIn
    {
        public Wp15MeterStandIn() : base("22WP150123") { }
    }

    /// <summary>The program's device classes (005, 006) against the meter stand-in.</summary>
    public class DeviceTests : IClassFixture<MeterStandIn>
    {
        private readonly MeterStandIn _meter;
        private SMP2 smp { get { return _meter.smp; } }

        public DeviceTests(MeterStandIn meter) { _meter = meter; }

        /// <summary>Starts an asynchronous call and waits for the argument its callback gets.</summary>
        private static T Await<T>(Action<Action<T>> start, int timeout_msec = 30000) where T : class
        {
            T got = null;
            var done = new ManualResetEvent(false);
            start(value => { got = value; done.Set(); });
            Assert.True(done.WaitOne(timeout_msec), "no callback");
            return got;
        }

        private static string Md5Hex(byte[] data)
        {
            using (var md5 = MD5.Create()) return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLower();
        }

        [Fact]
        public void LoggedMeasurement_IsListed_WithItsContiguousSamples()
        {
            string name = "T" + DateTime.Now.ToString("HHmmss");
            Assert.True(new DeviceOperation(new CommandMeasureStart(10000, name), smp.comms).RunBlocking().is_success, _meter.output);
            Thread.Sleep(3500);                                       // the stand-in logs every second
            Assert.True(new DeviceOperation(new CommandMeasureStop(3000), smp.comms).RunBlocking().is_success);

            DataTable list = Await<BackGroundDataGotEventArgs>(cb => smp.user_data.GetMeasures((s, e) => cb(e), (s, e) => { }, 5000)).result_DataTable;
            Assert.NotNull(list);
            DataRow row = list.Rows.Cast<DataRow>().Single(r => (string)r["name"] == name);
            var measure = new Measure(smp.comms, row);
            Assert.True(measure.is_valid);
            int id = (int)measure.id;

            DataTable page = Await<DataGotEventArgs>(cb => smp.user_data.GetSamples(id, "0", (s, e) => cb(e))).result_DataTable;
            List<Sample> samples = page.Rows.Cast<DataRow>().Select(r => new Sample(r)).ToList();
            Assert.True(samples.Count >= 3, samples.Count + " samples");
            Assert.All(samples, x => { Assert.True(x.is_valid); Assert.Equal(id, x.meas_id); Assert.True(x.t > 0 && x.t_p >= x.t); });

            DataTable count = Await<DataGotEventArgs>(cb => smp.user_data.GetCountSamples(id, (s, e) => cb(e))).result_DataTable;
            Assert.Equal(samples.First().id, long.Parse((string)count.Rows[0][0]));
            Assert.Equal(samples.Last().id, long.Parse((string)count.Rows[0][1]));
            Assert.Equal(samples.Count, samples.Last().id - samples.First().id + 1);
        }

        [Fact]
        public void FileWrittenThroughDisk_ReadsBackWithSameMd5()
        {
            var data = new byte[70000];                               // several write packets and read chunks
            new Random(7).NextBytes(data);
            string source = Path.Combine(Path.GetDirectoryName(_meter.data_dir), "source.bin");
            File.WriteAllBytes(source, data);

            FileOpCompleteEventArgs put = Await<FileOpCompleteEventArgs>(cb => Assert.True(smp.disk.PutFile(source, "TESTDATA.BIN", (s, e) => cb(e), null)), 60000);
            Assert.True(put.is_synchronized, _meter.output);

            Reply answer = null;
            ReplyFileMd5 md5;
            Assert.True(smp.comms.DoTransactionBlocking(new CommandFileMd5("TESTDATA.BIN", 5000), ref answer));
            Assert.True(answer.GetTypedResult(out md5));
            Assert.Equal(Md5Hex(data), md5.file_md5.ToLower());
            Assert.Equal(data.Length, md5.file_size);

            FileOpCompleteEventArgs got = Await<FileOpCompleteEventArgs>(cb => Assert.True(smp.disk.GetFile("TESTDATA.BIN", (s, e) => cb(e), null)), 60000);
            Assert.True(got.is_synchronized);
            Assert.Equal(Path.Combine(_meter.local_dir, "TESTDATA.BIN"), got.data_file.local_path);
            Assert.Equal(Md5Hex(data), Md5Hex(File.ReadAllBytes(got.data_file.local_path)));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CommandFrame_IsAnswered_OnlyWhenItsMd5Matches(bool tampered)
        {
            string frame = new CommandGetTime(1000).ToString().Trim();
            if (tampered) frame = frame.Replace("<timeout_msec>1000<", "<timeout_msec>1001<");
            string text = "";
            using (var client = new TcpClient()) {
                client.Connect(IPAddress.Loopback, _meter.port);
                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = 5000;
                byte[] bytes = Encoding.UTF8.GetBytes(frame);
                stream.Write(bytes, 0, bytes.Length);
                var buffer = new byte[4096];
                while (!text.Contains(Reply.XML_REPLY_CLOSE)) {
                    int n = stream.Read(buffer, 0, buffer.Length);
                    Assert.True(n > 0, "link closed");
                    text += Encoding.ASCII.GetString(buffer, 0, n);
                }
            }

            Reply reply = Reply.GetLastReplyFromCharArray(text);
            Assert.NotNull(reply);
            ReplyError error;
            ReplyGetTime time;
            Assert.Equal(tampered, reply.GetTypedResult(out error));
            Assert.Equal(!tampered, reply.GetTypedResult(out time));
            if (tampered) Assert.Contains("MD5", error.error_message);
        }
    }
}
