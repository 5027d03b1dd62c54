/*
 * Declares a disposable writer that writes text one line at a time.
 */
using System;

namespace Updater.Core.MaintenanceService.Adapter
{
  public interface IStreamWriter : IDisposable
  {
    void WriteLine(string line);
  }
}
