// Stand-in for RJCP.IO.Ports.SerialPortStream (the RJCP serial port library).
// The "serial port" is a TCP connection: the port name is "host:port" and Open connects
// a TcpClient there; reads, writes, buffers and timeouts act on that connection.
using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;

[assembly: InternalsVisibleTo("USBClassLibrary")]

namespace RJCP.IO.Ports
{
    public class SerialPortStream : Stream
    {
        private const int CONNECT_TIMEOUT_MSECS = 2000;

        private readonly string _port_name;
        private TcpClient _client;
        private NetworkStream _stream;
        private bool _disposed;
        private int _read_timeout = -1;
        private int _write_timeout = -1;

        public SerialPortStream(string port_name)
        {
            _port_name = port_name;
        }

        public string PortName { get { return _port_name; } }
        public bool IsOpen { get { return _stream != null && !_disposed; } }
        public bool IsDisposed { get { return _disposed; } }
        public bool PhysicalIsOpen { get { return _client != null; } }
        /// <summary>Large, so a command always goes out in one chunk.</summary>
        public int WriteBufferSize { get { return 131072; } }
        public int BytesToRead { get { return IsOpen ? _client.Available : 0; } }
        /// <summary>A TCP send returns once the data is queued, so nothing is ever left to write.</summary>
        public int BytesToWrite { get { return 0; } }

        public override bool CanTimeout { get { return true; } }
        public override int ReadTimeout {
            get { return _read_timeout; }
            set { _read_timeout = value; ApplyTimeouts(); }
        }
        public override int WriteTimeout {
            get { return _write_timeout; }
            set { _write_timeout = value; ApplyTimeouts(); }
        }

        /// <summary>True once the other end has closed the connection (the device went away).
        /// Readers hold the port's monitor, so a port busy with a read counts as alive.</summary>
        internal bool PeerClosed {
            get {
                if (!System.Threading.Monitor.TryEnter(this)) return false;
                try {
                    if (_client == null) return false;
                    Socket s = _client.Client;
                    return s.Poll(0, SelectMode.SelectRead) && s.Available == 0;
                } catch {
                    return true;
                } finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        public void Open()
        {
            if (_disposed) throw new ObjectDisposedException(_port_name);
            if (IsOpen) throw new InvalidOperationException("Port already open: " + _port_name);
            int sep = _port_name.LastIndexOf(':');
            var client = new TcpClient();
            try {
                var connect = client.ConnectAsync(_port_name.Substring(0, sep), int.Parse(_port_name.Substring(sep + 1)));
                if (!connect.Wait(CONNECT_TIMEOUT_MSECS) || !client.Connected) {
                    throw new IOException("Cannot open port " + _port_name);
                }
            } catch (AggregateException ex) {
                client.Close();
                throw new IOException("Cannot open port " + _port_name, ex.InnerException);
            } catch {
                client.Close();
                throw;
            }
            client.NoDelay = true;
            _client = client;
            _stream = client.GetStream();
            ApplyTimeouts();
        }

        public override void Close()
        {
            var client = _client;
            _stream = null;
            _client = null;
            if (client != null) client.Close();
        }

        public new void Dispose()
        {
            Dispose(true);
        }

        protected override void Dispose(bool disposing)
        {
            Close();
            _disposed = true;
            base.Dispose(disposing);
        }

        public void DiscardInBuffer()
        {
            if (!IsOpen) return;
            var drop = new byte[4096];
            while (_client.Available > 0) {
                _stream.Read(drop, 0, Math.Min(drop.Length, _client.Available));
            }
        }

        public void DiscardOutBuffer()
        {
        }

        public void Write(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            Write(bytes, 0, bytes.Length);
        }

        /// <summary>Returns up to count bytes; 0 at once for count 0, 0 after ReadTimeout without data.</summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (!IsOpen) throw new InvalidOperationException("Port not open: " + _port_name);
            if (count == 0) return 0;
            try {
                return _stream.Read(buffer, offset, count);
            } catch (IOException ex) {
                var sock_ex = ex.InnerException as SocketException;
                if (sock_ex != null && sock_ex.SocketErrorCode == SocketError.TimedOut) return 0;
                throw;
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (!IsOpen) throw new InvalidOperationException("Port not open: " + _port_name);
            _stream.Write(buffer, offset, count);
        }

        public override void Flush()
        {
            if (IsOpen) _stream.Flush();
        }

        private void ApplyTimeouts()
        {
            if (_client == null) return;
            _client.ReceiveTimeout = _read_timeout > 0 ? _read_timeout : 0;
            _client.SendTimeout = _write_timeout > 0 ? _write_timeout : 0;
        }

        public override bool CanRead { get { return IsOpen; } }
        public override bool CanWrite { get { return IsOpen; } }
        public override bool CanSeek { get { return false; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
