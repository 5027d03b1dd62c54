/*
 * Reports the installed versions of the client, updater and maintenance service by reading each
 * file's FileVersion at paths from the client service. A missing file yields version 0.0 instead
 * of failing, and 0.0 compares lower than any real version number.
 */
using System;
using Updater.Common.Adapter;

namespace Updater.Common.Services
{
  public class VersionHandler : IVersionHandler
  {
    private readonly IClientService _clientService;
    private readonly IFile _fileAdapter;
    private readonly IFileVersionInfoFactory _fileVersionInfoFactory;

    public VersionHandler(
      IClientService clientService,
      IFile fileAdapter,
      IFileVersionInfoFactory fileVersionInfoFactory)
    {
      _clientService = clientService;
      _fileAdapter = fileAdapter;
      _fileVersionInfoFactory = fileVersionInfoFactory;
    }

    public Version GetCurrentClientVersion()
    {
      Version version = null;
      string clientFilePath = _clientService.GetCurrentClientPath();
      if (_fileAdapter.Exists(clientFilePath))
      {
        // A FileVersion that is null or not in major.minor[.build[.revision]] form makes the
        // Version constructor throw.
        version = new Version(_fileVersionInfoFactory.GetVersionInfo(clientFilePath).FileVersion);
      }
      return version ?? new Version();
    }

    public Version GetCurrentUpdaterVersion()
    {
      var updateServiceFilePath = _clientService.GetCurrentUpdaterPath();
      return _fileAdapter.Exists(updateServiceFilePath)
        ? new Version(_fileVersionInfoFactory.GetVersionInfo(updateServiceFilePath).FileVersion)
        : new Version();
    }

    public Version GetCurrentMaintenanceServiceVersion()
    {
      var currentMaintenanceServicePath = _clientService.GetCurrentMaintenanceServicePath();
      if (_fileAdapter.Exists(currentMaintenanceServicePath))
      {
        return new Version(_fileVersionInfoFactory.GetVersionInfo(currentMaintenanceServicePath).FileVersion);
      }
      // When no file is at the current maintenance service path, the legacy path is tried next. A
      // file found only there still reports its version, and 0.0 is returned only when neither
      // exists.
      var legacyMaintenanceServicePath = _clientService.GetLegacyMaintenanceServicePath();
      return _fileAdapter.Exists(legacyMaintenanceServicePath)
        ? new Version(_fileVersionInfoFactory.GetVersionInfo(legacyMaintenanceServicePath).FileVersion)
        : new Version();
    }
  }
}
