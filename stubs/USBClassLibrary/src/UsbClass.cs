// Stand-in for USBClassLibrary.UsbClass, the maker's shared USB device watcher.
// The USB bus is the environment variable USB_VIRTUAL_COM_PORTS, a ';'-list of
// "VID:PID=host:port" (hex ids, e.g. 1FC9:807B=127.0.0.1:5025). A device is present while
// its endpoint accepts a TCP connection; one watcher thread polls the channels.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace USBClassLibrary
{
    public class UsbClass
    {
        internal const string BUS_VARIABLE = "USB_VIRTUAL_COM_PORTS";
        private const int POLL_PERIOD_MSECS = 500;
        private const int PROBE_TIMEOUT_MSECS = 300;

        private readonly List<KeyValuePair<string, string>> _bus = new List<KeyValuePair<string, string>>();
        private readonly List<UsbCommChannel> _channels = new List<UsbCommChannel>();
        private Thread _watcher;

        public UsbClass()
        {
            string bus = Environment.GetEnvironmentVariable(BUS_VARIABLE) ?? "";
            foreach (string entry in bus.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) {
                string[] parts = entry.Trim().Split('=');
                string[] ids = parts[0].Split(':');
                if (parts.Length != 2 || ids.Length != 2) continue;
                _bus.Add(new KeyValuePair<string, string>(DeviceId(Convert.ToUInt32(ids[0], 16), Convert.ToUInt32(ids[1], 16)),
                                                          parts[1].Trim()));
            }
        }

        private static string DeviceId(uint vid, uint pid)
        {
            return vid.ToString("X4") + ":" + pid.ToString("X4");
        }

        internal List<string> EndpointsOf(uint vid, uint pid)
        {
            var endpoints = new List<string>();
            foreach (var device in _bus) {
                if (device.Key == DeviceId(vid, pid)) endpoints.Add(device.Value);
            }
            return endpoints;
        }

        internal static bool EndpointAccepts(string endpoint)
        {
            int sep = endpoint.LastIndexOf(':');
            var client = new TcpClient();
            try {
                var connect = client.ConnectAsync(endpoint.Substring(0, sep), int.Parse(endpoint.Substring(sep + 1)));
                return connect.Wait(PROBE_TIMEOUT_MSECS) && client.Connected;
            } catch {
                return false;
            } finally {
                client.Close();
            }
        }

        internal void Watch(UsbCommChannel channel)
        {
            lock (_channels) {
                _channels.Add(channel);
                if (_watcher == null) {
                    _watcher = new Thread(WatchLoop) { IsBackground = true, Name = "USB watcher" };
                    _watcher.Start();
                }
            }
        }

        internal void Unwatch(UsbCommChannel channel)
        {
            lock (_channels) {
                _channels.Remove(channel);
            }
        }

        private void WatchLoop()
        {
            while (true) {
                Thread.Sleep(POLL_PERIOD_MSECS);
                UsbCommChannel[] channels;
                lock (_channels) {
                    if (_channels.Count == 0) {
                        _watcher = null;
                        return;
                    }
                    channels = _channels.ToArray();
                }
                foreach (var channel in channels) {
                    channel.Poll();
                }
            }
        }
    }
}
