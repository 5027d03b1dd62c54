using System.Collections.Generic;

namespace Common.Lifecycle
{
    /// <summary>
    /// Supplies the port numbers currently occupied on this machine.
    /// </summary>
    public interface IGlobalIpProperties
    {
        IEnumerable<int> GetOccupiedPorts();
    }
}
