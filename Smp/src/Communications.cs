/*
 * Keeps a device link over either a direct USB virtual serial port or a fiber bridge, preferring
 * USB, and runs command/reply transactions over whichever port is active. A channel is found by
 * opening each of its virtual serial ports under _comms_lock, sending a system-info command and
 * waiting for a reply; a timer repeats this every 500 ms until a port answers. Attach events and
 * port-loss events feed the same probe and teardown paths. Transactions send text in
 * write-buffer-sized chunks, gather incoming bytes in one shared read buffer and parse the last
 * well-formed XML reply. Replies whose instruction name differs from the command are skipped.
 */
using System;
using System.Diagnostics ;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;

using RJCP.IO.Ports;

using USBClassLibrary;

using Smp ;
using Smp2Commands ;
using Utils ;

using System.Threading ;

using Timer = System.Timers.Timer;

namespace Smp {
    /// <summary>
    /// This class implements a generic serial port transaction management service
    /// for the application.
    ///
    /// User: RJCP serial ports (http://www.codeproject.com/Articles/98346/Serial-Port-Class-for-NET-with-Multi-thread-Suppor)
    /// Library:  https://launchpad.net/serialportlib/+download
    ///           http://serialportlib.codeplex.com/
    ///
    /// </summary>
    public class Communications {
        private const bool PAD_OUT_FRAMES_TO_BUFFER_SIZE = false;
        /// <summary>
        /// Interval of the reconnection timer, also reused by OpenCommPort as the write timeout of
        /// every port it opens.
        /// </summary>
        private const int PING_PERIOD_MSEC = 500;

        /// <summary>
        /// USB identifiers passed to the USB channel so it can recognise the device; the fiber pair
        /// below does the same for the fiber channel.
        /// </summary>
        public const uint SMP2_USB_VID = 0x1FC9 ;
        public const uint SMP2_USB_PID = 0x807B ;
        public const uint SMP2_FIBER_PID = 0x7BC8 ;
        public const uint SMP2_FIBER_VID = 0x403 ;
        /// <summary>
        /// Description string passed to the fiber channel along with its identifiers; the USB
        /// channel receives an empty string instead.
        /// </summary>
        private const string SMP2_FIBER_USB_DESCRIPTION = "Bravevik Optical Bridge" ;

        /// <summary>
        /// Statistics counters; each is reset to zero when a port connects and again on
        /// disconnection, so they cover only the current session.
        /// </summary>
        private ulong _bytes_sent_total = 0 ;
        private ulong _bytes_received_total = 0 ;
        private ulong _error_count = 0 ;

        private UsbCommChannel _fiber_connection ;
        private bool _is_connected_fiber = false;
        private bool _is_connected_usb = false;
        private Object _cmd_lock = new Object();
        /// <summary>
        /// Serialises port probing, transactions and teardown so that a ping, a command and a
        /// disconnection never touch the active port at the same time.
        /// </summary>
        private Object _comms_lock = new Object() ;
        /// <summary>
        /// Name of the virtual port that answered the last successful probe; com_port_name hides it
        /// while disconnected.
        /// </summary>
        private string _connected_comm_name = string.Empty ;
        /// <summary>
        /// When false, PingDevice does nothing and the fiber channel is not re-monitored after a
        /// disconnection.
        /// </summary>
        private bool _enabled = true ;
        /// <summary>
        /// Index of the connected port within the channel's virtual_serial_ports list, or -1 when
        /// that channel has no connected port; GetActiveVirtualCommPort range-checks it against the
        /// current list size.
        /// </summary>
        private int _fiber_vsp_index = -1 ;
        private Timer _ping_timer;
        private int _usb_vsp_index = -1 ;
        private UsbCommChannel _usb_connection ;

        /// <summary>Event fired whenever the comms status changes,
        /// maninly regarding connect / disconnect events.
        /// </summary>
        public event EventHandler<ConnectionEventArgs> OnConnectionStateChanged ;
        /// <summary>Event fired whenever a command is sent over the comms system.
        /// </summary>
        public event EventHandler<TransactionStateChangedEventArgs> OnTransactionStateChanged ;

        /// <summary>
        /// This read-only super-property is true when either USB or fiber connections are active.
        /// </summary>
        public bool is_connected { get { return _is_connected_fiber || _is_connected_usb ; } }
        /// <summary>
        /// This read-only property indicates whether a fiber connection is established.
        /// </summary>
        public bool is_connected_fiber { get { return _is_connected_fiber ; } }
        /// <summary>
        /// This read-only property indicates whether a USB connection is established.
        /// </summary>
        public bool is_connected_usb { get { return _is_connected_usb ; } }

        /// <summary>
        /// Baud rates handed to each channel at construction; the fiber channel receives two
        /// candidate rates, USB only one.
        /// </summary>
        private int[] SMP2_USB_BAUDRATE = {1062500} ;
        private int[] SMP2_FIBER_BAUDRATE = {
                                                       230400,
                                                       1062500
                                                   } ;

        /// <summary>
        /// 512 * 1024 = 524,288 bytes; reads stop at this capacity, so bytes beyond it are left
        /// unread on the port.
        /// </summary>
        private const int READ_BUFF_SIZE = 512 * 1024 ;
        /// <summary>
        /// Shared receive buffer filled from index 0 after each ClearReadBuffer; _read_ptr marks
        /// the first free byte.
        /// </summary>
        private byte[] _read_buff ;
        private int _read_ptr ;

        /// <summary>
        /// Restarted whenever ReadLastReply sees new bytes; DoTransactionBlocking drops a fiber
        /// link only if this exceeds 2000 ms.
        /// </summary>
        private Stopwatch _time_since_last_data_received = new Stopwatch() ;

        /// <summary>
        /// Counter of communications errors
        /// </summary>
        public ulong error_count { get { return _error_count ; } }
        /// <summary>
        /// Accumulated number of bytes sent
        /// </summary>
        public ulong bytes_sent { get { return _bytes_sent_total ; } }
        /// <summary>
        /// Accumulated number of bytes received
        /// </summary>
        public ulong bytes_received { get { return _bytes_received_total ; } }
        /// <summary>
        /// Name of the active comm port
        /// </summary>
        public string com_port_name {
            get {
                string ret_val = string.Empty ;
                // Returns an empty string while disconnected, even though _connected_comm_name
                // keeps the last port name.
                if (is_connected) {
                    ret_val = _connected_comm_name ;
                }
                return ret_val ;
            }
        }
        /// <summary>
        /// Convenience function to report the number of communications errors over the
        /// megabytes sent, for statistical project purposes.
        /// </summary>
        public float errors_per_megabyte {
            get {
                float ret_val = 0.0f ;

                // Guards the division: with nothing sent the ratio is reported as 0 rather than
                // dividing by zero.
                if (_bytes_sent_total > 0) {
                    // Errors divided by mebibytes sent; for example 3 errors after 2,097,152 bytes
                    // gives 3 / 2.0 = 1.5.
                    ret_val = (float) (_error_count / (_bytes_sent_total * 1.0 / (1024.0 * 1024.0))) ;
                }

                return ret_val ;
            }
        }

        public UsbCommChannel usb_connection {
            get { return _usb_connection ; }
        }

        public UsbCommChannel fiber_connection {
            get { return _fiber_connection ; }
        }

        // Constructor for class Communications
        public Communications() {
            // A single USB host object is shared by both channels.
            UsbClass usb_host = new UsbClass() ;

            _read_buff = new byte[READ_BUFF_SIZE] ;
            _read_ptr = 0 ;
            // Zeroes the fresh buffer and resets the pointer so the first read starts at index 0.
            ClearReadBuffer() ;

            _fiber_connection = new USBClassLibrary.UsbCommChannel(usb_host, SMP2_FIBER_VID, SMP2_FIBER_PID, SMP2_FIBER_BAUDRATE, SMP2_FIBER_USB_DESCRIPTION);
            _usb_connection = new USBClassLibrary.UsbCommChannel(usb_host, SMP2_USB_VID, SMP2_USB_PID, SMP2_USB_BAUDRATE, "");

            _ping_timer = new Timer(PING_PERIOD_MSEC) ;
            _ping_timer.Elapsed += OnPingTimerTick ;
            _ping_timer.Enabled = false ;
            // Subscribed before the first Ping so that a connection found during construction
            // already pauses fiber monitoring.
            this.OnConnectionStateChanged += Communications_OnConnectionStateChanged ;

            // Synchronous first probe: tries USB, then fiber if USB did not connect, and starts
            // the retry timer if neither answered.
            Ping() ;

            // Attach handlers are hooked only after the initial probe, so devices present at
            // start-up are found by Ping rather than by these events.
            _fiber_connection.Attached += OnDeviceAttachedToFiber;
            _usb_connection.Attached += OnDeviceAttachedToUsb;

            // Starts the idle clock so the 2000 ms fiber rule measures from construction until
            // data first arrives.
            _time_since_last_data_received.Restart() ;
        }

        ~Communications() {
            // Disable tears down the active port and raises the disconnection event before both
            // channels stop monitoring and are disposed.
            Disable();
            _fiber_connection.PauseMonitoring();
            _usb_connection.PauseMonitoring();
            _fiber_connection.Dispose();
            _usb_connection.Dispose();
            Application.DoEvents();
        }

        public bool DoTransactionBlocking(Command cmd, ref Reply answer) {
            // Uses the command's own read timeout; a non-positive value falls back to the
            // configured default in the overload.
            return DoTransactionBlocking(cmd.ToString(), ref answer, cmd.read_timeout_ms);
        }

        public bool DoTransactionBlocking(string original_data, ref Reply answer, int read_timeout_ms = -1) {
            // Up to three tries; TrySingleTransaction receives the count before it is decremented,
            // so its log shows 3, 2 and then 1 retries left.
            int attempts = 3 ;
            bool ret_val = false;

            USBClassLibrary.UsbVirtualComPort active_port = null;
            bool failed_to_acquire_port = false ;
            if(is_connected) {
                try {

                    // Stops early on success, on losing the connection, or when no active port can
                    // be resolved, even with attempts remaining.
                    while (is_connected && !failed_to_acquire_port && !ret_val && attempts > 0 ) {
                        if (read_timeout_ms <= 0) {
                            // Replaces a non-positive timeout with the application setting; the
                            // replacement persists for the later attempts.
                            read_timeout_ms = Properties.Settings.Default.SERIAL_READ_TIMEOUT_MSECS;
                        }

                        // The active port is looked up again on every attempt, since a
                        // disconnection between attempts resets the port indexes.
                        failed_to_acquire_port = ! GetActiveVirtualCommPort(ref active_port) ;
                        if (! failed_to_acquire_port) {
                            ret_val = TrySingleTransaction(original_data, ref answer, read_timeout_ms,
                                                           active_port.port, attempts);
                        }
                        attempts--;
                    }
                    // Only after all three attempts fail is a disconnection considered, and only
                    // for fiber when no byte has arrived for over 2000 ms; a USB link is kept.
                    if (!ret_val && attempts <= 0) {
                        // Out of attempts, report connection lost

                        if (_is_connected_fiber && _time_since_last_data_received.ElapsedMilliseconds > 2000) {
                            NotifyDisconnectionClearConnectionVars() ;
                        }
                    }
                } catch (Exception ex) {
                    ExceptionUtils.ReportProblem(ex);
                } finally {
                }
            }

            return ret_val;
        }

        public bool AnswersPing() {
            bool ret_val = false ;
            Reply answ = null ;
            // Sends a time query with a 1000 ms read timeout through the full retrying transaction
            // path.
            var do_it = DoTransactionBlocking(new CommandGetTime(1000), ref answ);
            // Both the transaction result and the parsed reply's own validity must hold; a null
            // reply counts as no answer.
            if(do_it && answ != null && answ.is_valid_reply ) {
                ret_val = true ;
            }
            return ret_val ;
        }

        public bool Enable() {
            if (!_enabled) {
                _enabled = true;
                // Probes immediately instead of waiting for the timer, which Disable had stopped.
                Ping() ;
            }
            // Always true after this call, whether or not it was already enabled.
            return _enabled ;
        }

        public bool Disable() {
            if (_enabled) {
                try {
                    // Holding _comms_lock makes the teardown wait for any probe or transaction in
                    // progress to finish.
                    System.Threading.Monitor.Enter(_comms_lock) ;
                    _enabled = false;
                    _ping_timer.Enabled = false;
                    // Closes the active port, clears the connection state and raises a
                    // disconnection event if a channel was connected.
                    NotifyDisconnectionClearConnectionVars();
                } catch (Exception ex) {
                    ExceptionUtils.ReportProblem(ex);
                } finally {
                    System.Threading.Monitor.Exit(_comms_lock);
                }
                // Pumps pending window messages after the lock is released, so handlers of the
                // disconnection event can update the UI.
                Application.DoEvents() ;
            }
            return !_enabled ;
        }

        /// <summary>
        /// Each SerialPortStream object doubles as the monitor for exclusive access to that port;
        /// this releases it.
        /// </summary>
        private void ReleaseSerialPortLock(SerialPortStream serial_port) {
            try {
                if (serial_port != null) {
                    System.Threading.Monitor.Exit(serial_port);
                }
            } catch (Exception ex) {
                ExceptionUtils.ReportProblem(ex);
            }
        }

        /// <summary>
        /// Appends whatever is pending on the port to _read_buff at _read_ptr and returns only the
        /// newly appended bytes.
        /// </summary>
        public void PortReadPendingBytes(SerialPortStream serial_port, out  byte[] new_bytes, int timeout_ms = 1000) {
            bool port_locked = false ;
            int n_bytes_to_read = 0 ;
            int n_read = 0 ;
            // Snapshot of the fill level, used to return just the bytes added by this call.
            int last_read_ptr = _read_ptr;
            new_bytes = new byte[] { };

            try {
                // Monitor locks are reentrant, so this succeeds at once when the calling thread
                // already holds the port, as PingDevice does while reading a probe reply.
                if (System.Threading.Monitor.TryEnter(serial_port, timeout_ms)) {
                    port_locked = true ;
                    if (ComPortIsReadable(serial_port)) {
                        // Caps the read at the buffer's free space; for example with _read_ptr at
                        // 100 and 30 bytes pending, bytes land at 100..129 and the pointer becomes
                        // 130. A full buffer reads 0 bytes.
                        n_bytes_to_read = Math.Min(serial_port.BytesToRead, _read_buff.Length - _read_ptr) ;
                        n_read = serial_port.Read(_read_buff, _read_ptr, n_bytes_to_read);
                        _read_ptr += n_read;
                    }
                }
                // If the lock timed out or nothing arrived, new_bytes stays an empty array rather
                // than null.
                if (_read_ptr != last_read_ptr) {
                    new_bytes = _read_buff.SubArray(last_read_ptr, _read_ptr - last_read_ptr);
                }
             } catch (Exception ex) {
                ExceptionUtils.ReportProblem(ex);
            } finally {
                if (port_locked) {
                    ReleaseSerialPortLock(serial_port);
                }
            }
        }

        /// <summary>
        /// Must run before each command is sent, because ReadLastReply decodes the buffer from
        /// index 0 and would otherwise parse the previous transaction's text.
        /// </summary>
        private bool ClearReadBuffer() {
            _read_ptr = 0;
            Array.Clear(_read_buff, 0, _read_buff.Length);
            return true ;
        }

        /// <summary>
        /// Polls the port until the accumulated text ends in a well-formed reply, a closing reply
        /// tag appears, the waiter expires or the port becomes unusable, then parses the last
        /// reply.
        /// </summary>
        private bool ReadLastReply(SerialPortStream com_port, Waiter timeout, ref Reply reply) {
            string data_received = string.Empty ;
            int valid_reply_read_ptr = 0 ;
            // Starts at 0, so bytes left in the buffer by an earlier call count as new on the
            // first pass and are examined again.
            int last_read_ptr = 0 ;

            byte[] new_data = null ;

            bool valid = false ;
            bool found_last_reply = false ;
            bool found_result_end = false;

            try {
                while ( ComPortIsReadable(com_port) && ! found_result_end && ! found_last_reply && ! timeout.hit) {

                    // The waiter's remaining milliseconds also bound how long the port lock may be
                    // awaited.
                    PortReadPendingBytes(com_port, out new_data, timeout.msecs_left_int);
                    valid_reply_read_ptr = _read_ptr;
                    if (valid_reply_read_ptr != last_read_ptr) {
                        _time_since_last_data_received.Restart();

                        // The whole buffer is decoded as ASCII each time, so a reply split across
                        // several reads is checked as one string.
                        data_received = Encoding.ASCII.GetString(_read_buff, 0, _read_ptr);
                        if (Reply.EndsInWellFormattedReply(data_received)) {
                            found_last_reply = true;
                        } else {
                            // A closing tag without a well-formed ending also stops polling, but
                            // the method then returns false because only found_last_reply leads to
                            // parsing.
                            if (data_received.IndexOf("</reply>") >= 0) {
                                // Found the closing tag of an actual reply element,
                                // but it might not be complete yet.
                                found_result_end = true;
                            }
                        }
                        last_read_ptr = valid_reply_read_ptr;
                    }

                    // Sleeps 20 ms between polls when nothing conclusive was found, giving the
                    // rest of the frame time to arrive.
                    if (!found_result_end && !found_last_reply) {
                        // If finished but the last reply is not completely read yet,
                        // just give some time to properly read the entire frame.
                        timeout.WaitForMs(20);
                    }
                } // while data is present at the port or timeout

                // Adds the buffer fill level at loop exit; if the loop never ran, this stays 0 and
                // nothing is added.
                _bytes_received_total += (uint)valid_reply_read_ptr ;
                if (found_last_reply) {
                    // Parses the last reply in the accumulated text; a null result leaves valid
                    // false.
                    reply = Reply.GetLastReplyFromCharArray(data_received);
                    if (reply != null) {
                        valid = reply.is_valid_reply;
                    }
                }
            } catch (Exception ex) {
                ExceptionUtils.ReportProblem(ex);
            }

            return valid;
        }

        private static bool ComPortIsReadable(SerialPortStream com_port) {
            bool ret_val = false ;
            try {
                // Treats a null, disposed or closed port as unreadable; any exception while
                // querying the port is also treated as unreadable.
                ret_val = (com_port != null && !com_port.IsDisposed && com_port.IsOpen);
            } catch {
                ret_val = false ;
            }
            return ret_val ;
        }

        /// <summary>
        /// USB takes precedence: its port is used whenever the USB channel is attached and its
        /// index is in range, otherwise the fiber port under the same conditions. Yields null and
        /// false when neither applies.
        /// </summary>
        private bool GetActiveVirtualCommPort(ref USBClassLibrary.UsbVirtualComPort port_out) {
            if (_usb_connection.is_attached && _usb_vsp_index >= 0 &&
                _usb_vsp_index < _usb_connection.virtual_serial_ports.Count) {
                port_out = _usb_connection.virtual_serial_ports[_usb_vsp_index];
            } else if (_fiber_connection.is_attached && _fiber_vsp_index >= 0 &&
                       _fiber_vsp_index < _fiber_connection.virtual_serial_ports.Count) {
                       port_out = _fiber_connection.virtual_serial_ports[_fiber_vsp_index];
            } else {
                port_out = null;
            }

            return port_out != null ;
        }

        /// <summary>
        /// Picks the attached channel, USB first, and leaves the reference untouched when neither
        /// is attached.
        /// </summary>
        private bool GetActiveCommChannel(ref UsbCommChannel channel) {
            bool ret_val = false ;
            if (_usb_connection.is_attached) {
                channel = _usb_connection;
                ret_val = true;
            } else if (_fiber_connection.is_attached) {
                channel = _fiber_connection;
                ret_val = true;
            }
            return ret_val ;
        }

        private void OnResumeMonitoringFiber(object source, ElapsedEventArgs e) {
            _fiber_connection.ResumeMonitoring();
        }

        private void Communications_OnConnectionStateChanged(object sender, ConnectionEventArgs e) {
            if (is_connected) {
                // While any link is up, the fiber channel stops watching for devices.
                _fiber_connection.PauseMonitoring();
            } else {
                if (_enabled) {
                    // After a disconnection, fiber monitoring resumes 1000 ms later, but only
                    // while communications are enabled.
                    TimerUtils.RunDelayedFunction(OnResumeMonitoringFiber, 1000);
                }
            }
        }

        private void OnReloadFiberDevices(object sender, ElapsedEventArgs e) {
            ReloadFiberDevices();
        }

        private void ReloadFiberDevices() {
            // Reloads the device list if the fiber channel is monitoring, otherwise restarting
            // monitoring instead.
            if (_fiber_connection.IsMonitoring()) {
                _fiber_connection.ReloadDevices();
            } else {
                _fiber_connection.ResumeMonitoring();
            }
        }

        private void Ping() {
            // USB is probed first; fiber is probed only when USB did not connect, keeping USB the
            // preferred link.
            PingUsb();
            if (!_is_connected_usb) {
                PingFiber();
            }
        }

        private void PingFiber() {
            // The connection flag and port index are passed by reference so PingDevice updates
            // these fields directly.
            PingDevice(_fiber_connection, ref _is_connected_fiber, ref _fiber_vsp_index);
        }

        private void PingUsb() {
            PingDevice(_usb_connection, ref _is_connected_usb, ref _usb_vsp_index);
        }


        private void OnDeviceAttachedToUsb() {
            // A new USB device replaces an existing fiber link: the fiber connection is torn down
            // before USB is probed.
            if (!is_connected_usb) {
                if (is_connected_fiber) {
                    NotifyDisconnectionClearConnectionVars();
                }
                // Passes the flag's current value, read after any fiber teardown.
                HandledAttachmentToCommChannel(_is_connected_usb, PingUsb) ;
            }
        }

        private void OnDeviceAttachedToFiber() {
            // Fiber attach events are ignored while USB is connected.
            if (!is_connected_usb) { 
                HandledAttachmentToCommChannel(_is_connected_fiber, PingFiber) ;
            }
        }

        private void HandledAttachmentToCommChannel(bool channel_is_connected, Action PingChannel) {
            // The flag is a value copy taken when the event arrived, so this only reports a
            // repeated attach and does nothing else.
            if (channel_is_connected) {
                DebugUtils.Trace("Communications - Comm channel duplicatelly reported a connection");
            } else {
                // Probes only when neither channel is connected.
                if (!is_connected) {
                    // Run in separate thread to avoid collision with any ongoing event that
                    // could lead to a deadlock:
                    Task task = new Task(PingChannel);
                    // The event handler returns without waiting for _comms_lock, which the probe
                    // takes.
                    task.Start();
                }
            }
        }

        /// <summary>
        /// Tears down the active connection and raises at most one disconnection event; called
        /// again when nothing is connected, it only resets state.
        /// </summary>
        private void NotifyDisconnectionClearConnectionVars() {
            UsbVirtualComPort port = null;
            var was_connected_to_usb = _is_connected_usb;
            var was_connected_to_fiber = _is_connected_fiber;

            try {
                Monitor.Enter(_comms_lock);
                // Flags are re-read under the lock so the decision to notify reflects state after
                // any probe or transaction in progress has finished.
                was_connected_to_usb = _is_connected_usb;
                was_connected_to_fiber = _is_connected_fiber;
                // The active port must be found before the indexes are reset to -1 below, since
                // the lookup depends on them.
                if (GetActiveVirtualCommPort(ref port)) {
                    // Unsubscribes before closing so closing this port does not re-enter teardown
                    // through the port-loss handler.
                    port.NoLongerAvailable -= Communications_PortNoLongerAvailable;
                    port.SafelyClose();
                }
            } catch (Exception ex) {
                ExceptionUtils.ReportProblem(ex);
            } finally {
                Monitor.Exit(_comms_lock);
            }

            _is_connected_usb = false;
            _is_connected_fiber = false;
            // Stops the ping timer; it is restarted by a later probe that fails to connect.
            _ping_timer.Enabled = false;
            _bytes_sent_total = 0;
            _error_count = 0;
            _bytes_received_total = 0;
            _usb_vsp_index = -1;
            _fiber_vsp_index = -1;

            // The event fires only if a channel was connected, so repeated teardowns do not
            // produce duplicate notifications.
            if (was_connected_to_fiber || was_connected_to_usb) {
                DebugUtils.Trace("Communications - Notifying device disconnection to the program");
                EventHandlerExtensions.SafeInvoke(OnConnectionStateChanged, this,
                                                  new ConnectionEventArgs(ConnectionEventArgs.Status.Disconnected, ""));
            }

            if (was_connected_to_fiber) {
                // The previously used channel is asked to look for devices again so a reconnection
                // can be detected.
                _fiber_connection.HandleAttachment();
            }
            if (was_connected_to_usb) {
                _usb_connection.ReloadDevices();
            }
        }

        /// <summary>
        /// Probes each virtual port of an attached channel by sending a system-info command and
        /// accepts the first port that returns a valid reply, updating the caller's connection flag
        /// and port index.
        /// </summary>
        private void PingDevice(UsbCommChannel channel, ref bool channel_is_connected, ref int virtual_com_port_index) {
            Reply answ = null;
            SerialPortStream port;
            string cmd;

            var wait_timeout_msecs = 1000;
            // A system-info command whose 1000 ms read timeout is also used as the port timeouts
            // and the reply wait.
            var cmd_get_time = new CommandInfoSystem(wait_timeout_msecs);
            var found_open_port = false;
            var original_connection_state = channel_is_connected;

            if (_enabled && channel.is_attached) {
                // NOTE
                // Some PC USB ports can be unstable, and take several seconds (and
                // a number of attempts) to identify the USB peripheral. This code
                // simply retries as much times as necessary to get a valid ECD.

                try {
                    // Held for the whole scan so transactions and teardown cannot use a port while
                    // it is being reopened and probed.
                    Monitor.Enter(_comms_lock);
                    // Stops the timer so no tick starts another probe; it is re-enabled below if
                    // nothing connects.
                    _ping_timer.Enabled = false;
                    if (!channel_is_connected && channel.is_attached) {
                        var port_index = 0;
                        // The index advances only for probed ports; a removed port shifts the next
                        // one into the same index, so it is examined on the next pass.
                        while (!found_open_port && port_index < channel.virtual_serial_ports.Count) {
                            port = channel.virtual_serial_ports[port_index].port;
                            var is_open = false;
                            try {
                                // A port is probed only if it exists, is not disposed and is not
                                // already open; any exception while checking excludes it.
                                if (port != null && !port.IsDisposed && !port.IsOpen) {
                                    is_open = true;
                                }
                            } catch {
                                is_open = false;
                            }

                            if (is_open) {
                                try {
                                    // Taking the port's monitor keeps other users of the port out;
                                    // the nested read in PortReadPendingBytes re-enters it on this
                                    // thread.
                                    Monitor.Enter(port);
                                    port.ReadTimeout = cmd_get_time.read_timeout_ms;
                                    port.WriteTimeout = cmd_get_time.read_timeout_ms;

                                    // Closes any lingering physical handle so the open below
                                    // starts from a closed port.
                                    if (port.IsOpen || port.PhysicalIsOpen) {
                                        channel.virtual_serial_ports[port_index].SafelyClose();
                                    }
                                    // OpenCommPort overwrites the timeouts set just above with
                                    // 1000 ms read and PING_PERIOD_MSEC write when it opens the
                                    // port.
                                    OpenCommPort(port);

                                    if (!port.IsDisposed && port.IsOpen) {
                                        port.DiscardInBuffer();
                                        port.DiscardOutBuffer();
                                        cmd = cmd_get_time.ToString();

                                        // Empties the shared buffer so the reply is parsed from
                                        // this probe's data only.
                                        ClearReadBuffer();

                                        port.Write(cmd);
                                        port.Flush();

                                        // Spins until the driver's output buffer is empty, so the
                                        // reply wait starts only after the whole command has left.
                                        do {
                                        } while (port.BytesToWrite > 0);
                                        
                                        if (ReadLastReply(port, new Waiter(cmd_get_time.read_timeout_ms), ref answ)) {
                                            channel_is_connected = true;
                                            found_open_port = true;
                                            virtual_com_port_index = port_index;
                                            // Statistics restart with each new connection.
                                            _bytes_sent_total = 0;
                                            _error_count = 0;
                                            _bytes_received_total = 0;
                                            // Port loss now triggers a full teardown through
                                            // Communications_PortNoLongerAvailable.
                                            channel.virtual_serial_ports[port_index].NoLongerAvailable +=
                                                Communications_PortNoLongerAvailable ;
                                            _connected_comm_name = channel.virtual_serial_ports[port_index].name;
                                        } else {
                                            if (port_index >= 0 &&
                                                port_index < channel.virtual_serial_ports.Count) {
                                                channel.virtual_serial_ports[port_index].SafelyClose();
                                            }

                                            // After a failed probe, the port is closed and the
                                            // channel reloads its device list.
                                            channel.ReloadDevices();
                                        }
                                    }
                                } catch (Exception ex) {
                                    ExceptionUtils.ReportProblem(ex);
                                } finally {
                                    Monitor.Exit(port);
                                }
                                port_index++;
                            } else {
                                // Port is in use or disposed and open:
                                // Try to close it:
                                channel.virtual_serial_ports[port_index].SafelyClose();
                                // Ports excluded above are closed and dropped from the channel's
                                // list.
                                channel.virtual_serial_ports.RemoveAt(port_index);
                            }
                        } // for each virtual eserial port in the stream controller
                    }

                    // While neither channel is connected, the timer ticks again after
                    // PING_PERIOD_MSEC and Ping retries.
                    if (!is_connected) {
                        // Schedule next check
                        this._ping_timer.Enabled = true;
                    }
                } catch (Exception ex) {
                    ExceptionUtils.ReportProblem(ex);
                } finally {
                    Monitor.Exit(_comms_lock);
                }

                // Events are raised after _comms_lock is released; only a change of state is
                // reported, and only a new connection raises OnConnectionStateChanged.
                if (channel_is_connected != original_connection_state) {

                    if(channel_is_connected) {
                        // Connecting, notify host application:
                        EventHandlerExtensions.SafeInvoke(this.OnConnectionStateChanged, this,
                                                          new ConnectionEventArgs(ConnectionEventArgs.Status.Connected,
                                                                                  com_port_name));
                        DebugUtils.Trace("Communications - Connection established with the device - Notified");

                    } else {
                        DebugUtils.Trace("Communications - Connection lost with the device") ;
                    }
                }
            } // channel is active and enabled
        }

        private static bool OpenCommPort(SerialPortStream comm_port) {
            bool ret_val = false;
            // A null or disposed port is not opened and returns false.
            if (comm_port == null || comm_port.IsDisposed ) {
                DebugUtils.Trace("Communications - Ignoring order to open a disposed port");
            } else {
                try {
                    if (!comm_port.IsOpen) {
                        // A port reported closed but still physically open is closed first so Open
                        // starts cleanly.
                        if (comm_port.PhysicalIsOpen) {
                            comm_port.Close();
                        }
                        comm_port.ReadTimeout = 1000;
                        comm_port.WriteTimeout = PING_PERIOD_MSEC;
                        comm_port.Open();
                    }
                    // Reports the real open state, so an already-open port also returns true; any
                    // exception returns false.
                    ret_val = comm_port.IsOpen;
                } catch {
                    ret_val = false;
                }
            }
            return ret_val;
        }


        private void Communications_PortNoLongerAvailable(UsbVirtualComPort port) {
            // Teardown closes the lost port and raises the disconnection event.
            NotifyDisconnectionClearConnectionVars() ;

            // USB monitoring is restarted at once so a reattached device is noticed.
            if (!_usb_connection.IsMonitoring()) {
                _usb_connection.ResumeMonitoring();
            }

            // The fiber device list is refreshed 5000 ms later through ReloadFiberDevices.
            TimerUtils.RunDelayedFunction(OnReloadFiberDevices, 5000);
        }

        void OnPingTimerTick(object source, ElapsedEventArgs e) {
            // Raised on a thread-pool thread by System.Timers.Timer; Ping serialises itself
            // through _comms_lock.
            Ping();
        }

        /// <summary>
        /// Runs one send-and-receive over the given port under _comms_lock, bracketed by
        /// transaction start and end events that fire even when not connected.
        /// </summary>
        private bool TrySingleTransaction(string original_data, ref Reply answer, int read_timeout_ms,
                SerialPortStream comm_port, int retries_left) {
            bool ret_val = false ;

            EventHandlerExtensions.SafeInvoke(OnTransactionStateChanged, this,
                                              new TransactionStateChangedEventArgs(true));
            bool comm_is_locked = false ;
            try {
                // Connection is checked before and after taking the lock, because a teardown may
                // run while this thread waits for it.
                if (is_connected) {
                    Monitor.Enter(_comms_lock);
                    comm_is_locked = true ;
                    if (is_connected) {
                        // A port closed since the last transaction is reopened; if it still cannot
                        // be read, nothing is sent and false is returned.
                        if (!ComPortIsReadable(comm_port)) {
                            OpenCommPort(comm_port);
                        }

                        if (ComPortIsReadable(comm_port)) {
                            comm_port.ReadTimeout = read_timeout_ms;
                            comm_port.WriteTimeout = read_timeout_ms;
                            // The trimmed text is both the bytes sent and the source of the
                            // instruction name used to match the reply.
                            var trimmed_original_data = original_data.Trim();

                            // Clearing must precede the send so the reply search sees only bytes
                            // that arrive after this command.
                            ClearReadBuffer();
                            SendCommandToSerialPort(trimmed_original_data, comm_port);

                            var cmd_request_time = DateTime.Now;

                            ret_val = GetReplySkippingUnmatchedResponses(read_timeout_ms, comm_port,
                                      trimmed_original_data, ref answer);

                            var reply_time = DateTime.Now - cmd_request_time;
                            if (!ret_val) {
                                // Failures are only logged here; retrying is left to
                                // DoTransactionBlocking.
                                ReportTransactionError(trimmed_original_data, reply_time, retries_left);
                            }
                        } // If port was correctly opened
                    } // If still connected (it could have been disconnected during the open port operation)
                } // If still connected (could have been dc'ed when waiting for comms_lock)
            } catch (Exception ex) {
                ExceptionUtils.ReportProblem(ex);
            } finally {
                if (comm_is_locked) {
                    Monitor.Exit(_comms_lock);
                }
            }

            EventHandlerExtensions.SafeInvoke(OnTransactionStateChanged, this,
                                              new TransactionStateChangedEventArgs(false));
            return ret_val;
        }

        /// <summary>
        /// Logs a failed transaction with its duration, retries left and command text, returning
        /// the duration unchanged.
        /// </summary>
        private static TimeSpan ReportTransactionError(string trimmed_original_data, TimeSpan reply_time, int retries_left) {
            var msg = new StringBuilder();
            msg.Append("COMMUNICATIONS REPLY ERROR after ");
            msg.Append(StringUtils.FormatTimeSpan(reply_time, 0));
            msg.Append(". Retries left: ");
            msg.Append(retries_left);
            msg.Append(". Command: ");
            var cmd = trimmed_original_data;
            // Long commands are shortened for the log: a 350-character command is logged as its
            // first 200 characters followed by "[...]".
            if (cmd.Length > 200) {
                cmd = cmd.Substring(0, Math.Min(cmd.Length, 200)) + "[...]";
            }
            msg.Append(cmd);
            DebugUtils.Trace(msg.ToString());
            return reply_time;
        }

        /// <summary>
        /// Keeps reading replies until one whose instruction matches the sent command arrives, an
        /// error reply arrives, the overall timeout expires or the port becomes unusable.
        /// </summary>
        private bool GetReplySkippingUnmatchedResponses(int read_timeout_ms, SerialPortStream comm_port,
                string trimmed_original_data, ref Reply answer) {
            var valid_reply = false;
            var mismatch = false;
            // Bounds the whole search, while each ReadLastReply call gets its own 200 ms slice;
            // with a 3000 ms timeout that allows roughly fifteen slices.
            var waiter = new Waiter(read_timeout_ms);
            var hit_error_reply = false;

            var cmd_retry_ptr = 0;
            while (is_connected && (!valid_reply || mismatch) && !hit_error_reply && !waiter.hit && ComPortIsReadable(comm_port)) {
                mismatch = false;
                valid_reply = ReadLastReply(comm_port, new Waiter(200), ref answer);
                if (valid_reply) {
                    // Only result replies are checked against the command; an error reply or any
                    // other valid reply ends the loop with valid_reply still true.
                    if (answer.is_result_reply) {
                        // Test that both the received reply matches
                        // what was expected to receive:
                        mismatch = !ReceivedReplyMatchesSentCommand(trimmed_original_data, answer);
                        valid_reply = !mismatch;

                        if (mismatch) {
                            // Cancel read operation in progress.
                            // Restart transaction with read-wait timeout
                            DebugUtils.Trace("Communications - Clearing read buffer after mismatch.");
                            // The stale reply is dropped from the buffer so the next read does not
                            // find it again, and the mismatch count is kept for the trace below.
                            ClearReadBuffer();
                            cmd_retry_ptr++;
                        }
                    } else if (answer.is_error_reply) {
                        hit_error_reply = true;
                    }
                } // !valid_reply -> timed out
            } // connected && (!valid_reply || mismatch) && !waiter.hit && ComPort-readable
            if (valid_reply && cmd_retry_ptr > 0) {
                DebugUtils.Trace(string.Format("Communications - Got correct cmd/reply pair after {0} retries", cmd_retry_ptr));
            }
            return valid_reply;
        }

        /// <summary>
        /// Compares the instruction name taken from the sent text with the text of the reply's
        /// single /reply/result/instruction node, ignoring case.
        /// </summary>
        private static bool ReceivedReplyMatchesSentCommand(string cmd, Reply answer) {
            var ret_val = false;

            string instruction_name, received_command_name;
            if (Command.GetInstructionString(cmd, out received_command_name)) {
                var node_list = answer.xml_doc.SelectNodes("/reply/result/instruction") ;
                // Zero or several instruction nodes, or a command whose name cannot be extracted,
                // count as a mismatch.
                if (node_list.Count == 1) {
                    instruction_name = node_list[0].InnerText ;

                    // Check that instruction name is conherent with
                    // the received buffer
                    if (string.Compare(received_command_name, instruction_name, true) == 0) {
                        ret_val = true;
                    } else {
                        DebugUtils.Trace("Communications - ERROR - Command/Reply mismatch: {0} / {1}.",
                                       received_command_name, instruction_name);
                    }
                }

            }
            return ret_val;
        }


        /// <summary>
        /// Writes the UTF-8 bytes of the command in chunks no larger than the port's write buffer,
        /// holding the port's monitor throughout.
        /// </summary>
        private void SendCommandToSerialPort(string data, SerialPortStream comm_port) {
            CommsSerialPortAsyncOpState state;
            byte[] bytes;

            int bytes_to_send = 0;
            int send_ptr = 0;
            try {
                Monitor.Enter(comm_port);
                // Discards leftovers in both directions so stale bytes neither precede the command
                // nor get read as its reply.
                comm_port.DiscardInBuffer();
                comm_port.DiscardOutBuffer() ;
                bytes = Encoding.UTF8.GetBytes(data);
                
                // Send data in chunks of buffer size, because USB buffer is
                // smaller than ethernet or fiber one, and attempting to send a too
                // big buffer results in defective data sent.
                do {
                    // For example 10,000 bytes with a 4,096-byte write buffer are sent as 4,096,
                    // 4,096 and 1,808 bytes.
                    bytes_to_send = Math.Min(bytes.Length - send_ptr, comm_port.WriteBufferSize);
                    var sub_bytes = bytes.SubArray(send_ptr, bytes_to_send) ;
                    state = new CommsSerialPortAsyncOpState(comm_port, sub_bytes);
                    // Nested Async Begin-End pair, to avoid locking the entire send operation
                    var chunk_state = state;
                    System.Threading.Thread thread = new Thread( () => BeginSerialPortWrite(chunk_state)) ;
                    thread.Start() ;
                    // Each chunk's write is started on its own thread and joined before the next
                    // chunk starts; the write is completed in SerialPortWriteAsyncCallback.
                    thread.Join() ;
                    send_ptr += sub_bytes.Length;
                } while(send_ptr < bytes.Length && comm_port.IsOpen && !comm_port.IsDisposed );

                // Update the total amount of bytes sent to the instrument
                _bytes_sent_total += (uint)bytes.Length ;
            } catch (Exception ex) {
                ExceptionUtils.ReportProblem(ex);
            } finally {
                Monitor.Exit(comm_port);
            }
        }

        private void BeginSerialPortWrite(CommsSerialPortAsyncOpState state) {
            // Passes the state as the asynchronous state object so the callback can recover the
            // port and the chunk.
            state.SerialPort.BeginWrite(state.data_bytes, 0, state.data_bytes.Length,
                                  SerialPortWriteAsyncCallback, state);
        }

        /// <summary>
        /// Completes one chunk's asynchronous write: ends and flushes it only if the port is still
        /// usable, then advances the state's pointer by the chunk length.
        /// </summary>
        private static void SerialPortWriteAsyncCallback(IAsyncResult result) {
            var async_locked = false ;

            // Retrieve the user state object on which the operation was started.
            CommsSerialPortAsyncOpState state = result.AsyncState as CommsSerialPortAsyncOpState;
            try {
                // Locks on the per-chunk state object, not the port, so the port's monitor held by
                // SendCommandToSerialPort does not block this callback.
                Monitor.Enter(state);
                async_locked = true ;
                if (ComPortIsReadable(state.SerialPort)) {
                    state.SerialPort.EndWrite(result);
                    state.SerialPort.Flush();
                    state.ptr += state.data_bytes.Length;
                }
            } catch (Exception ex) {
                ExceptionUtils.ReportProblem(ex);
            } finally {
                if (async_locked) {
                    Monitor.Exit(state);
                }
            }
        }
    } // class Communications
} // namespace Smp
