/*
 * Declares a wrapper that exposes an underlying System.Text UTF8Encoding instance.
 */
using System.Text;

namespace Updater.Core.MaintenanceService.Adapter
{
  public interface IUTF8Encoding
  {
    UTF8Encoding Instance { get; }
  }
}
