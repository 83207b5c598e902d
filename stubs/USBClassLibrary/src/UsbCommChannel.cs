// Stand-in for USBClassLibrary.UsbCommChannel, the maker's watcher of one USB VID/PID.
// Its devices are the endpoints USB_VIRTUAL_COM_PORTS lists for that VID:PID (see UsbClass),
// each with one virtual port named "host:port". Baud rates and description do not apply.
using System;
using System.Collections.Generic;

namespace USBClassLibrary
{
    public class UsbCommChannel
    {
        private readonly UsbClass _host;
        private readonly List<UsbVirtualComPort> _devices = new List<UsbVirtualComPort>();
        private readonly List<UsbVirtualComPort> _virtual_serial_ports = new List<UsbVirtualComPort>();
        private volatile bool _monitoring = true;

        /// <summary>A matching device appeared while monitoring.</summary>
        public event Action Attached;

        public UsbCommChannel(UsbClass host, uint vid, uint pid, int[] baudRates, string description)
        {
            _host = host;
            foreach (string endpoint in host.EndpointsOf(vid, pid)) {
                var device = new UsbVirtualComPort(endpoint);
                device.present = UsbClass.EndpointAccepts(endpoint);
                _devices.Add(device);
            }
            ReloadDevices();
            host.Watch(this);
        }

        public bool is_attached {
            get {
                foreach (var device in _devices) {
                    if (device.present) return true;
                }
                return false;
            }
        }

        public List<UsbVirtualComPort> virtual_serial_ports { get { return _virtual_serial_ports; } }

        public void PauseMonitoring() { _monitoring = false; }
        public void ResumeMonitoring() { _monitoring = true; }
        public bool IsMonitoring() { return _monitoring; }

        /// <summary>Rebuilds virtual_serial_ports from the devices present.</summary>
        public void ReloadDevices()
        {
            lock (_virtual_serial_ports) {
                _virtual_serial_ports.Clear();
                foreach (var device in _devices) {
                    if (device.present) {
                        device.Renew();
                        _virtual_serial_ports.Add(device);
                    }
                }
            }
        }

        /// <summary>Looks for the devices again at once and raises Attached if one is present.</summary>
        public void HandleAttachment()
        {
            foreach (var device in _devices) {
                if (!device.port.PhysicalIsOpen) device.present = !device.port.device_lost && UsbClass.EndpointAccepts(device.name);
            }
            ReloadDevices();
            if (is_attached) {
                var handler = Attached;
                if (handler != null) handler();
            }
        }

        public void Dispose()
        {
            _host.Unwatch(this);
            foreach (var device in _devices) {
                device.Dispose();
            }
        }

        /// <summary>One watcher pass: an open port is present while its connection lives,
        /// a closed one while its endpoint accepts connections. A lost device is reported
        /// (NoLongerAvailable) before its port can be opened again.</summary>
        internal void Poll()
        {
            if (!_monitoring) return;
            bool arrived = false;
            foreach (var device in _devices) {
                var port = device.port;
                bool present = port.PhysicalIsOpen ? !port.PeerClosed : !port.device_lost && UsbClass.EndpointAccepts(device.name);
                if (present && !device.present) {
                    device.present = true;
                    arrived = true;
                } else if (!present && device.present) {
                    device.present = false;
                    lock (_virtual_serial_ports) {
                        _virtual_serial_ports.Remove(device);
                    }
                    device.RaiseNoLongerAvailable();
                }
                if (!present) {
                    device.SafelyClose();
                    port.device_lost = false;
                }
            }
            if (arrived) {
                ReloadDevices();
                var handler = Attached;
                if (handler != null) handler();
            }
        }
    }
}
