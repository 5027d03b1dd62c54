// Stands in for wininet's InternetGetConnectedState: connected when one of the machine's network
// interfaces, other than loopback, is up.
using System.Net.NetworkInformation;

namespace WindowsHost;

public static class WinInet
{
    private const int InternetConnectionLan = 0x02;

    public static bool InternetGetConnectedState(out int lpdwFlags, int dwReserved)
    {
        var connected = NetworkInterface.GetAllNetworkInterfaces().Any(n =>
            n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
        lpdwFlags = connected ? InternetConnectionLan : 0;
        return connected;
    }
}
