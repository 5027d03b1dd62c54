/*
 * Reads and writes the process-wide ServicePointManager protocol setting, which applies to
 * connections opened afterwards.
 */
using System.Net;

namespace Updater.Common.Adapter
{
  public class ServicePointManagerAdapter : IServicePointManager
  {
    public SecurityProtocolType SecurityProtocol
    {
      get { return ServicePointManager.SecurityProtocol; }
      set { ServicePointManager.SecurityProtocol = value; }
    }
  }
}
