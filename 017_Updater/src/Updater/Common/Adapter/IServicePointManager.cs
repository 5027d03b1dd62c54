/*
 * Exposes a gettable and settable SecurityProtocolType that selects the allowed SSL/TLS protocol
 * versions.
 */
using System.Net;

namespace Updater.Common.Adapter
{
  public interface IServicePointManager
  {
    SecurityProtocolType SecurityProtocol { get; set; }
  }
}
