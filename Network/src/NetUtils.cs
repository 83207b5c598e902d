using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Network
{
    public static class NetUtils
    {
        private const int CHECK_TIMEOUT_MS = 1000;

        /// <summary>
        /// True when the internet is reachable: a network is up and a TCP connection to a public
        /// DNS server (8.8.8.8:53, no name lookup) opens within 1 s. Called on the UI thread.
        /// </summary>
        public static bool InternetConnectionCheckPasses()
        {
            try
            {
                if (!NetworkInterface.GetIsNetworkAvailable())
                    return false;
                using (TcpClient client = new TcpClient())
                {
                    IAsyncResult ar = client.BeginConnect("8.8.8.8", 53, null, null);
                    if (!ar.AsyncWaitHandle.WaitOne(CHECK_TIMEOUT_MS))
                        return false;
                    client.EndConnect(ar);
                    return client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
