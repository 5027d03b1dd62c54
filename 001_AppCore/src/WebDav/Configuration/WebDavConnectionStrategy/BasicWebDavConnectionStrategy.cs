/*
 * Maps a drive letter to a WebDav share with a single attempt and no retry. On success it returns
 * NoError. On failure it throws the exception carried by the creation result, which
 * WebDavManager.CreateWebDavDrive then converts based on its WNetError.
 */
using Common.Infrastructure;
using Common.WebDav;
using System.Security;

namespace App.Core.WebDav.Configuration.WebDavConnectionStrategy
{
  [NoIocRegistrationRequired]
  public class BasicWebDavConnectionStrategy : IWebDavConnectionStrategy
  {
    private readonly IWNetWrapper _wNetWrapper;

    public BasicWebDavConnectionStrategy(IWNetWrapper wNetWrapper)
    {
      _wNetWrapper = wNetWrapper;
    }

    public WNetError CreateWebDavConnection(char driveLetter, string userName, SecureString password)
    {
      NetDriveCreationResult netDriveCreationResult = _wNetWrapper.CreateNewNetDrive(
          driveLetter,
          userName,
          password);

      if (netDriveCreationResult.ReturnCode == WNetError.NoError)
        return WNetError.NoError;
      else
        throw netDriveCreationResult.Exception;
    }
  }
}
