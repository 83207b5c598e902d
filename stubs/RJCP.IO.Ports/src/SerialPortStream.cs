// Stand-in for RJCP.IO.Ports.SerialPortStream (the RJCP serial port library).
// The "serial port" is a TCP connection: the port name is "host:port" and Open connects
// a TcpClient there; reads, writes, buffers and timeouts act on that connection.
using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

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
        /// <summary>The other end closed the connection: the device went away. The port stays
        /// closed for use (and cannot be reopened) until the USB watcher has reported the loss.</summary>
        internal volatile bool device_lost;

        public SerialPortStream(string port_name)
        {
            _port_name = port_name;
        }

        public bool IsOpen { get { return _stream != null && !_disposed && !device_lost; } }
        public bool IsDisposed { get { return _disposed; } }
        public bool PhysicalIsOpen { get { return _client != null; } }
        /// <summary>Large, so a command always goes out in one chunk.</summary>
        public int WriteBufferSize { get { return 131072; } }
        public int BytesToRead {
            get {
                if (!IsOpen) return 0;
                bool readable = _client.Client.Poll(0, SelectMode.SelectRead);
                int available = _client.Available;
                if (available == 0 && readable) device_lost = true;
                return available;
            }
        }
        /// <summary>A TCP send returns once the data is queued, so nothing is ever left to write.</summary>
        public int BytesToWrite { get { return 0; } }

        public override int ReadTimeout {
            get { return _read_timeout; }
            set { _read_timeout = value; ApplyTimeouts(); }
        }
        public override int WriteTimeout {
            get { return _write_timeout; }
            set { _write_timeout = value; ApplyTimeouts(); }
        }

        /// <summary>Checks whether the other end has closed the connection (sets device_lost).
        /// Readers hold the port's monitor, so a port busy with a read counts as alive.</summary>
        internal bool PeerClosed {
            get {
                if (!System.Threading.Monitor.TryEnter(this)) return device_lost;
                try {
                    if (_client != null && !device_lost) {
                        Socket s = _client.Client;
                        device_lost = s.Poll(0, SelectMode.SelectRead) && s.Available == 0;
                    }
                } catch {
                    device_lost = true;
                } finally {
                    System.Threading.Monitor.Exit(this);
                }
                return device_lost;
            }
        }

        public void Open()
        {
            if (_disposed) throw new ObjectDisposedException(_port_name);
            if (device_lost) throw new IOException("Device removed: " + _port_name);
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
                int n = _stream.Read(buffer, offset, count);
                if (n == 0) device_lost = true;
                return n;
            } catch (IOException ex) {
                var sock_ex = ex.InnerException as SocketException;
                if (sock_ex != null && sock_ex.SocketErrorCode == SocketError.TimedOut) return 0;
                device_lost = true;
                throw;
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (!IsOpen) throw new InvalidOperationException("Port not open: " + _port_name);
            try {
                _stream.Write(buffer, offset, count);
            } catch (IOException) {
                device_lost = true;
                throw;
            }
        }

        /// <summary>Writes on a pool thread; a failure is thrown by EndWrite, never by BeginWrite.</summary>
        public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            var done = new TaskCompletionSource<bool>(state);
            ThreadPool.QueueUserWorkItem(delegate {
                try {
                    Write(buffer, offset, count);
                    done.SetResult(true);
                } catch (Exception ex) {
                    done.SetException(ex);
                }
                if (callback != null) callback(done.Task);
            });
            return done.Task;
        }

        public override void EndWrite(IAsyncResult result)
        {
            ((Task<bool>)result).GetAwaiter().GetResult();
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
        /// <summary>An opened port takes write requests even after the device is lost: the write itself then fails.</summary>
        public override bool CanWrite { get { return _stream != null && !_disposed; } }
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
