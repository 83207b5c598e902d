using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

// The meter is reached through the process-wide USB_VIRTUAL_COM_PORTS variable, so test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SMP2reader.Tests
{
    static class TestPorts
    {
        private static readonly HashSet<int> _given = new HashSet<int>();

        /// <summary>A free loopback port never handed out before in this run: the meters of earlier tests stay
        /// attached to their USB channel (nothing releases an SMP2), and would take a new meter on the same port.</summary>
        public static int Free()
        {
            lock (_given)
            {
                while (true)
                {
                    var listener = new TcpListener(IPAddress.Loopback, 0);
                    listener.Start();
                    int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                    listener.Stop();
                    if (_given.Add(port)) return port;
                }
            }
        }
    }
}
