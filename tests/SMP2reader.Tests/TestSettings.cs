using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;
using Xunit.Abstractions;

// The meter is reached through the process-wide USB_VIRTUAL_COM_PORTS variable, so test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: Xunit.TestCollectionOrderer("SMP2reader.Tests.WebTestsFirst", "SMP2reader.Tests")]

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

    /// <summary>
    /// The tests that reach the web stand-ins run first. Later in a full run, after other classes have started
    /// and killed many stand-ins, Mono's web requests in this process were seen to miss replies that the
    /// stand-in logged as sent (a reply of the maps stand-in, the control-centre send).
    /// </summary>
    public class WebTestsFirst : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        {
            return collections.OrderBy(c => c.DisplayName.Contains(nameof(ReaderExportJobsTests)) ? 0 : 1);
        }
    }
}
