/*
 * Gets or sets the process-wide SecurityProtocolType that .NET uses for outgoing network
 * connections.
 */
using System.Net;

namespace Updater.Common.Adapter
{
    public interface IServicePointManager
    {
        SecurityProtocolType SecurityProtocol { get; set; }
    }
}
