/*
 * Chooses how a WebDav drive connection is attempted. Only an automatic startup call, made while
 * uptime is still within the provider's threshold, gets the retrying strategy; a manual call, or a
 * startup call past the threshold, gets the single-attempt strategy. A new strategy object is
 * built on every call, but each retry strategy gets the same injected retry handler, so its
 * counters carry over between calls.
 */
using Common.Logging;
using Common.WebDav;
using App.Core.Notifications;

namespace App.Core.WebDav.Configuration.WebDavConnectionStrategy
{
  public class WebDavConnectionStrategyProvider : IWebDavConnectionStrategyProvider
  {
    private readonly IWebDavAutomaticReloginRetryInfoProvider _webDavAutomaticReloginRetryInfoProvider;
    private readonly IWebDavRetryHandler _webDavRetryHandler;
    private readonly IWNetWrapper _wNetWrapper;
    private readonly IUiNotificationService _uiNotificationService;
    private readonly ILogger _logger;

    public WebDavConnectionStrategyProvider(IWebDavAutomaticReloginRetryInfoProvider webDavAutomaticReloginRetryInfoProvider, IWebDavRetryHandler webDavRetryHandler, IWNetWrapper wNetWrapper, IUiNotificationService uiNotificationService, ILogger logger)
    {
      _webDavAutomaticReloginRetryInfoProvider = webDavAutomaticReloginRetryInfoProvider;
      _webDavRetryHandler = webDavRetryHandler;
      _wNetWrapper = wNetWrapper;
      _uiNotificationService = uiNotificationService;
      _logger = logger;
    }

    /// <summary>
    /// Example: isAutoStartup true with a tick count of 200000 gives the retry strategy; the same
    /// call at 400000 gives the basic one.
    /// </summary>
    public IWebDavConnectionStrategy GetWebDavConnectionStrategy(bool isAutoStartup)
    {
      if (ShouldUseRetryLogic(isAutoStartup))
        return new RetryWebDavConnectionStrategy(_wNetWrapper, _webDavRetryHandler, _uiNotificationService, _logger);

      return new BasicWebDavConnectionStrategy(_wNetWrapper);
    }
    private bool ShouldUseRetryLogic(bool isAutoStartup) => isAutoStartup && _webDavAutomaticReloginRetryInfoProvider.UpTimeIsBelowThreshold();
  }
}
