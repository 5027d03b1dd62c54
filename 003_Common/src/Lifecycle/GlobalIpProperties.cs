/*
 * Collects the local port numbers now in use on the machine, from active TCP connections, TCP
 * listeners and UDP listeners. GetOccupiedPorts takes one IPGlobalProperties snapshot and passes
 * it to the three helpers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Common.Lifecycle
{
    public class GlobalIpProperties : IGlobalIpProperties
    {
        public IEnumerable<int> GetActiveTcpConnectionPorts(IPGlobalProperties properties)
        {
            return properties.GetActiveTcpConnections().Select(n => n.LocalEndPoint.Port);
        }
        
        public IEnumerable<int> GetActiveTcpListenerPorts(IPGlobalProperties properties)
        {
            return properties.GetActiveTcpListeners().Select(n => n.Port);
        }
        
        public IEnumerable<int> GetActiveUdpListenerPorts(IPGlobalProperties properties)
        {
            return properties.GetActiveUdpListeners().Select(n => n.Port);
        }
        
        public IEnumerable<int> GetOccupiedPorts()
        {
            var properties = IPGlobalProperties.GetIPGlobalProperties();
            // The three lists are joined as is, so a port can repeat. For example, a TCP listener
            // and a UDP listener on the same number give that number twice.
            return GetActiveTcpConnectionPorts(properties)
                .Concat(GetActiveTcpListenerPorts(properties))
                .Concat(GetActiveUdpListenerPorts(properties));
        }
    }
}
