/*
 * Declares reading the current versions of the client, updater and maintenance service.
 */
using System;

namespace Updater.Common.Services
{
  public interface IVersionHandler
  {
    Version GetCurrentClientVersion();
    Version GetCurrentUpdaterVersion();
    Version GetCurrentMaintenanceServiceVersion();
  }
}
