// Stand-in for the SMP2 meter (no real meter exists here): the meter's virtual COM port is a TCP
// endpoint on 127.0.0.1. Usage: Smp2Device --port 5025 --data DIR [--firmware 1.73.0]
// [--serial 23SM0042] [--probe 22WP100417 | --probe none]. A nap, reset or firmware burn closes the
// endpoint for a few seconds (the meter leaves the bus) and opens it again. A line typed on the console
// presses a key of the meter (Device.Press).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Smp2Device
{
    static class Program
    {
        static Device _dev;
        static int _port;
        static TcpListener _listener;
        static readonly List<TcpClient> _clients = new List<TcpClient>();
        static readonly object _netLock = new object();

        static int Main(string[] args)
        {
            var opt = new Dictionary<string, string> { { "--port", "5025" }, { "--data", "smp2dev" }, { "--firmware", "1.73.0" },
                                                       { "--serial", "23SM0042" }, { "--probe", "22WP100417" } };
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (!opt.ContainsKey(args[i])) { Console.Error.WriteLine("unknown option " + args[i]); return 2; }
                opt[args[i]] = args[i + 1];
            }
            if (!int.TryParse(opt["--port"], out _port)) { Console.Error.WriteLine("bad --port"); return 2; }
            _dev = new Device(Path.GetFullPath(opt["--data"]), opt["--firmware"], opt["--serial"],
                opt["--probe"] == "none" ? null : opt["--probe"]);
            new Thread(Ticker) { IsBackground = true }.Start();
            new Thread(Console_Keys) { IsBackground = true }.Start();
            Console.WriteLine("SMP2 stand-in listening on 127.0.0.1:" + _port + ", data in " + Path.GetFullPath(opt["--data"]));
            while (true)
            {
                lock (_netLock)
                {
                    _listener = new TcpListener(IPAddress.Loopback, _port);
                    _listener.Start();
                }
                try
                {
                    while (true)
                    {
                        TcpClient client = _listener.AcceptTcpClient();
                        lock (_netLock) _clients.Add(client);
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
                int away;
                lock (_dev) away = _dev.OfflineSeconds;
                Thread.Sleep(Math.Max(1, away) * 1000);
                lock (_dev) _dev.Woke();
                Console.WriteLine("back on the bus");
            }
        }

        static void Ticker()
        {
            while (true)
            {
                Thread.Sleep(200);
                try { lock (_dev) _dev.Tick(); }
                catch (Exception ex) { Console.Error.WriteLine(ex); }
            }
        }

        [DllImport("libc")] static extern int tcgetpgrp(int fd);
        [DllImport("libc")] static extern int getpgrp();

        /// <summary>The meter's own keys: a key name a line on the console (START, STOP, F4, ...). A terminal is read
        /// only while the stand-in is its foreground job: one started with `&` would be stopped by reading it.</summary>
        static void Console_Keys()
        {
            while (!Console.IsInputRedirected && tcgetpgrp(0) != getpgrp()) Thread.Sleep(500);
            string line;
            while ((line = Console.ReadLine()) != null)
                if (line.Trim() != "") lock (_dev) Console.WriteLine(_dev.Press(line.Trim().ToUpperInvariant()));
        }

        static void Serve(TcpClient client)
        {
            var buf = new List<byte>();
            var chunk = new byte[65536];
            bool first = true;
            try
            {
                NetworkStream s = client.GetStream();
                int n;
                while ((n = s.Read(chunk, 0, chunk.Length)) > 0)
                {
                    for (int i = 0; i < n; i++) buf.Add(chunk[i]);
                    byte[] frame;
                    while ((frame = Frame.TryExtract(buf)) != null)
                    {
                        string reply;
                        int away;
                        lock (_dev)
                        {
                            if (_dev.OfflineSeconds > 0) return;      // leaving the bus: nothing more is answered
                            if (first) _dev.Connected();
                            first = false;
                            reply = _dev.Handle(frame);
                            away = _dev.OfflineSeconds;
                        }
                        byte[] bytes = Encoding.ASCII.GetBytes(reply);
                        s.Write(bytes, 0, bytes.Length);
                        if (away > 0) { GoOffline(); return; }
                    }
                    if (buf.Count > 4 << 20) buf.Clear();
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                lock (_netLock) _clients.Remove(client);
                client.Close();
            }
        }

        /// <summary>Leaves the bus: the listener and every open link close; Main listens again after the pause.</summary>
        static void GoOffline()
        {
            lock (_netLock) _listener.Stop();
            Console.WriteLine("off the bus");
            Thread.Sleep(100);
            lock (_netLock) foreach (TcpClient c in _clients.ToArray()) c.Close();
        }
    }
}
