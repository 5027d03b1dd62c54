/*
 * Maps a drive letter to a WebDav share, retrying while the share is not yet reachable at startup.
 * Each pass calls CreateNewNetDrive. BadNetName is always retried, and NotAuthenticated is retried
 * only the first time the shared retry handler sees it. Any other error throws at once. After each
 * failed pass, the handler counts, waits, and then decides from count and uptime whether to go on.
 */
using Common.Infrastructure;
using Common.Logging;
using Common.WebDav;
using System;
using System.Security;
using App.Core.Notifications;

namespace App.Core.WebDav.Configuration.WebDavConnectionStrategy
{
  [NoIocRegistrationRequired]
  public class RetryWebDavConnectionStrategy : IWebDavConnectionStrategy
  {
    private readonly IWNetWrapper _wNetWrapper;
    private readonly IWebDavRetryHandler _webDavRetryHandler;
    private readonly IUiNotificationService _uiNotificationService;
    private readonly ILogger _logger;

    public RetryWebDavConnectionStrategy(IWNetWrapper wNetWrapper, IWebDavRetryHandler webDavRetryHandler, IUiNotificationService uiNotificationService, ILogger logger)
    {
      _wNetWrapper = wNetWrapper;
      _webDavRetryHandler = webDavRetryHandler;
      _uiNotificationService = uiNotificationService;
      _logger = logger;
    }

    public WNetError CreateWebDavConnection(char driveLetter, string userName, SecureString password)
    {
      _logger.Info("Starting WebDav connection with retries on system startup");

      while (true)
      {
        NetDriveCreationResult netDriveCreationResult =
          _wNetWrapper.CreateNewNetDrive(
            driveLetter,
            userName,
            password);

        if (netDriveCreationResult.ReturnCode == WNetError.NoError)
          return WNetError.NoError;

        // Example: NotAuthenticated on the first pass is retried; a second NotAuthenticated seen
        // by the same handler throws.
        bool isRetryable =
          netDriveCreationResult.ReturnCode == WNetError.BadNetName
          || (netDriveCreationResult.ReturnCode == WNetError.NotAuthenticated
              && !_webDavRetryHandler.ShouldThrowNotAuthenticated());

        if (!isRetryable)
          throw netDriveCreationResult.Exception;

        // The wait comes before ShouldRetry, so even the last failed pass waits once before giving
        // up; with a threshold of 100 and a fresh handler, at most 101 attempts are made.
        _webDavRetryHandler.IncreaseRetryCounter();
        _webDavRetryHandler.WaitForNextTry();
        if (!_webDavRetryHandler.ShouldRetry())
          break;
      }

      // Giving up does not throw: the user is notified here and BadNetName is returned, whichever
      // retryable error came last.
      _logger.Warn("Max retry count or UpTime threshold for WebDav connection with retries has been reached");
      _uiNotificationService.ShowWebDavAutomaticRetryFailed();
      return WNetError.BadNetName;
    }
  }
}
