using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Network
{
    public static class NetUtils
    {
        /// <summary>
        /// True when the internet looks reachable: a network interface other than loopback is up and
        /// has a default gateway. Sends nothing, so it returns at once on the UI thread.
        /// </summary>
        public static bool InternetConnectionCheckPasses()
        {
            try
            {
                if (!NetworkInterface.GetIsNetworkAvailable())
                    return false;
                return NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                    n.OperationalStatus == OperationalStatus.Up &&
                    n.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                    n.GetIPProperties().GatewayAddresses.Count > 0);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
