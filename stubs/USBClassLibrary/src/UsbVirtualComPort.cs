// Stand-in for USBClassLibrary.UsbVirtualComPort, the maker's virtual COM port of a USB device.
// Here the port is a TCP endpoint "host:port" (see UsbClass) served by a SerialPortStream.
using System;
using RJCP.IO.Ports;

namespace USBClassLibrary
{
    public class UsbVirtualComPort
    {
        private readonly string _name;
        private SerialPortStream _port;
        internal volatile bool present;

        /// <summary>The device of this port went away.</summary>
        public event Action<UsbVirtualComPort> NoLongerAvailable;

        internal UsbVirtualComPort(string endpoint)
        {
            _name = endpoint;
            _port = new SerialPortStream(endpoint);
        }

        public SerialPortStream port { get { return _port; } }
        public string name { get { return _name; } }

        public void SafelyClose()
        {
            try {
                if (_port != null && !_port.IsDisposed && _port.PhysicalIsOpen) _port.Close();
            } catch {
            }
        }

        internal void Renew()
        {
            if (_port.IsDisposed) _port = new SerialPortStream(_name);
        }

        internal void RaiseNoLongerAvailable()
        {
            var handler = NoLongerAvailable;
            if (handler != null) handler(this);
        }

        internal void Dispose()
        {
            SafelyClose();
            _port.Dispose();
        }
    }
}
