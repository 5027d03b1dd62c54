/*
 * Finds the lowest port in an inclusive range that no current TCP connection, TCP listener or UDP
 * listener uses.
 */
using System;
using System.Linq;

namespace Common.Lifecycle
{
    public class PortScanner : IPortScanner
    {
        private readonly IGlobalIpProperties _globalIpProperties;

        public PortScanner(IGlobalIpProperties globalIpProperties)
        {
            _globalIpProperties = globalIpProperties;
        }

        public int GetFreePort(int min, int max)
        {
            var occupiedPorts = _globalIpProperties.GetOccupiedPorts();
            // Returns 0 when every port is taken or max < min; for example, min 10 and max 9 give
            // a range of zero ports.
            return Enumerable.Range(min, Math.Max(0, max - min + 1)).FirstOrDefault(i => !occupiedPorts.Contains(i));
        }
    }
}
