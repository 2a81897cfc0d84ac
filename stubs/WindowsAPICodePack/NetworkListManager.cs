// Stand-in for the Windows API Code Pack's network list (Microsoft.WindowsAPICodePack.Net),
// which no package registry serves. Only the members superClass.SearchNetworkConnections calls;
// each network interface of this machine that is not the loopback counts as one network.
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Microsoft.WindowsAPICodePack.Net
{
    public enum NetworkConnectivityLevels
    {
        Connected = 1,
        Disconnected = 2,
        All = 3
    }

    public class Network
    {
        private readonly NetworkInterface adapter;

        internal Network(NetworkInterface adapter)
        {
            this.adapter = adapter;
        }

        public bool IsConnected
        {
            get { return adapter.OperationalStatus == OperationalStatus.Up; }
        }

        public bool IsConnectedToInternet
        {
            get { return IsConnected && adapter.GetIPProperties().GatewayAddresses.Count > 0; }
        }
    }

    public static class NetworkListManager
    {
        public static IEnumerable<Network> GetNetworks(NetworkConnectivityLevels level)
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(a => a.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(a => new Network(a))
                .Where(n => level == NetworkConnectivityLevels.All || n.IsConnected == (level == NetworkConnectivityLevels.Connected))
                .ToList();
        }
    }
}
