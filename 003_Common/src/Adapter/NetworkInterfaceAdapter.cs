/*
 * Forwards the system's network availability check so callers can fake connectivity.
 */
using System.Net.NetworkInformation;

namespace Common.Adapter;

public class NetworkInterfaceAdapter : INetworkInterface
{
    public bool GetIsNetworkAvailable()
    {
        return NetworkInterface.GetIsNetworkAvailable();
    }
}
