/*
 * Tests drive an SMP2 instance over TCP to an in-process peer that takes XML commands and answers
 * with an MD5-framed reply. MeterPeer accepts each connection on its own background thread, splits
 * the incoming text at every closing cmd tag, pulls out the instruction and writes back a canned
 * reply. CreateMeter sets the environment variable before SMP2 is built, so the meter's channel
 * points at the peer's loopback port. The first test starts the peer after the meter to see a
 * Connected event and then, on dispose, a Disconnected one. The second starts the peer first and
 * counts GET_TIME requests answered with a spoiled digest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Smp;
using Smp2Commands;
using Xunit;

namespace SMP2reader.Tests
{
    /// <summary>
    /// SMP2 as the program creates it, over the USB stand-in (USB_VIRTUAL_COM_PORTS) to a small
    /// meter peer on a loopback port.
    /// </summary>
    public class SmpTests
    {
        /// <summary>Answers INFO_SYSTEM, GET_TIME with a bad MD5, anything else with an error reply.</summary>
        private sealed class MeterPeer : IDisposable
        {
            private readonly TcpListener _listener;
            /// <summary>
            /// Kept so Dispose can close live connections; it is locked because the accept thread
            /// adds to it while Dispose may be enumerating it.
            /// </summary>
            private readonly List<TcpClient> _clients = new List<TcpClient>();
            /// <summary>
            /// Incremented with Interlocked on serve threads and read by the test only after the
            /// transaction has returned.
            /// </summary>
            public int get_time_count;

            public MeterPeer(int port)
            {
                _listener = new TcpListener(IPAddress.Loopback, port);
                // Started before the constructor returns, so the port is already bound when a
                // meter is created right after it.
                _listener.Start();
                new Thread(AcceptLoop) { IsBackground = true }.Start();
            }

            private void AcceptLoop()
            {
                while (true) {
                    TcpClient client;
                    // AcceptTcpClient throws once Dispose stops the listener, and returning here
                    // ends the accept thread.
                    try { client = _listener.AcceptTcpClient(); } catch { return; }
                    lock (_clients) _clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }

            private void Serve(TcpClient client)
            {
                var text = new StringBuilder();
                var buffer = new byte[65536];
                try {
                    NetworkStream stream = client.GetStream();
                    int n;
                    while ((n = stream.Read(buffer, 0, buffer.Length)) > 0) {
                        text.Append(Encoding.UTF8.GetString(buffer, 0, n));
                        int end;
                        // The loop handles several commands arriving in one read, and leaves an
                        // incomplete command in the builder until the rest arrives; adding 6, the
                        // length of the closing tag, keeps that tag inside cmd.
                        while ((end = text.ToString().IndexOf("</cmd>")) >= 0) {
                            string cmd = text.ToString(0, end + 6);
                            text.Remove(0, end + 6);
                            // The lazy match takes the first instruction; a command without one
                            // yields an empty group and falls to the error reply.
                            byte[] reply = Encoding.ASCII.GetBytes(Answer(Regex.Match(cmd, "<instruction>(.*?)</instruction>").Groups[1].Value));
                            stream.Write(reply, 0, reply.Length);
                        }
                    }
                } catch {
                }
            }

            private string Answer(string instruction)
            {
                switch (instruction) {
                    case "INFO_SYSTEM":
                        return Frame("<result><instruction>INFO_SYSTEM</instruction><serial_device>24AB0001</serial_device><comm_buffer_size>4957</comm_buffer_size></result>", false);
                    case "GET_TIME":
                        // Counted before framing, so every GET_TIME that arrives, retries
                        // included, adds one.
                        Interlocked.Increment(ref get_time_count);
                        return Frame("<result><instruction>GET_TIME</instruction><local_time>2024-05-17 14:03:09</local_time></result>", true);
                    default:
                        return Frame("<error><code>99</code><msg>not supported</msg></error>", false);
                }
            }

            private static string Frame(string body, bool bad_md5)
            {
                // The digest covers only the declaration, the reply opening tag and the body, not
                // the md5 element that follows.
                string head = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><reply>" + body;
                byte[] digest = MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(head));
                // Inverting every bit of the first byte makes the sent digest differ from the true
                // one.
                if (bad_md5) digest[0] ^= 0xFF;
                // BitConverter gives uppercase pairs split by hyphens; removing them and lowering
                // gives 32 lowercase hex characters.
                return head + "<md5>" + BitConverter.ToString(digest).Replace("-", "").ToLower() + "</md5></reply>";
            }

            /// <summary>Closes the connections and stops listening: the device is gone.</summary>
            public void Dispose()
            {
                // The listener stops before the clients close, so no new connection slips in after
                // the loop below.
                _listener.Stop();
                lock (_clients) foreach (var client in _clients) client.Close();
            }
        }


        private static SMP2 CreateMeter(int port)
        {
            // The variable is process-wide and read when SMP2 is constructed, which is why it is
            // set first; the first test then expects com_port_name to equal this loopback
            // endpoint.
            Environment.SetEnvironmentVariable("USB_VIRTUAL_COM_PORTS", "1FC9:807B=127.0.0.1:" + port);
            // A folder per port keeps each meter's files apart.
            string folder = Path.Combine(Path.GetTempPath(), "smp2tests_" + port);
            Directory.CreateDirectory(folder);
            return new SMP2(folder);
        }

        [Fact]
        public void AttachedMeter_Connects_Answers_AndDisconnectsWhenGone()
        {
            int port = TestPorts.Free();
            SMP2 smp = CreateMeter(port);
            var events = new List<ConnectionEventArgs.Status>();
            // Each Set releases one WaitOne, so the two waits below match the two expected events
            // in order.
            var changed = new AutoResetEvent(false);
            // The handler may run on another thread, hence the lock around the list.
            smp.comms.OnConnectionStateChanged += (s, e) => { lock (events) events.Add(e.conn_status); changed.Set(); };
            try {
                // No peer listens yet on this port, so the meter cannot be connected.
                Assert.False(smp.comms.is_connected);

                using (new MeterPeer(port)) {
                    Assert.True(changed.WaitOne(10000), "no Connected event after the channel attached");
                    Assert.Equal(ConnectionEventArgs.Status.Connected, events[0]);
                    Assert.True(smp.comms.is_connected_usb);
                    Assert.Equal("127.0.0.1:" + port, smp.comms.com_port_name);

                    Reply answer = null;
                    ReplyInfoSystem info;
                    // The peer answers INFO_SYSTEM with a correct digest, so this transaction
                    // succeeds and the typed result carries the serial from the reply.
                    Assert.True(smp.comms.DoTransactionBlocking(new CommandInfoSystem(2000), ref answer));
                    Assert.True(answer.GetTypedResult(out info));
                    Assert.Equal("24AB0001", info.device_serial);
                }

                // Leaving the using block disposed the peer and closed its connections.
                Assert.True(changed.WaitOne(10000), "no Disconnected event after the meter went away");
                Assert.Equal(ConnectionEventArgs.Status.Disconnected, events[1]);
                Assert.False(smp.comms.is_connected);
            } finally {
                // Runs even when an assertion fails.
                smp.comms.Disable();
            }
        }

        [Fact]
        public void ReplyWithBadMd5_IsRetriedThreeTimes_ThenFails()
        {
            int port = TestPorts.Free();
            using (var peer = new MeterPeer(port)) {
                SMP2 smp = CreateMeter(port);
                try {
                    // The peer already listens, so the meter is expected to be connected as soon
                    // as it is constructed.
                    Assert.True(smp.comms.is_connected);
                    Reply answer = null;
                    // Every GET_TIME reply has a spoiled digest, so the transaction fails, and the
                    // count of 3 shows the command was sent three times.
                    Assert.False(smp.comms.DoTransactionBlocking(new CommandGetTime(500), ref answer));
                    Assert.Equal(3, peer.get_time_count);
                } finally {
                    smp.comms.Disable();
                }
            }
        }
    }
}
