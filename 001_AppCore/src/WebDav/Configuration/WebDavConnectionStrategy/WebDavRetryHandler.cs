/*
 * Holds retry state for automatic WebDav reconnection: a running attempt count and a one-time
 * allowance for NotAuthenticated. Neither is reset in this class, so one instance keeps counting
 * across connection runs.
 */
using Common.Adapter;

namespace App.Core.WebDav.Configuration.WebDavConnectionStrategy
{
  public class WebDavRetryHandler : IWebDavRetryHandler
  {
    private readonly IWebDavAutomaticReloginRetryInfoProvider _webDavAutomaticReloginRetryInfoProvider;
    private readonly ITask _task;
    private int _currentRetryCount;
    private bool _triggeredNotAuthenticated;

    public WebDavRetryHandler(IWebDavAutomaticReloginRetryInfoProvider webDavAutomaticReloginRetryInfoProvider, ITask task)
    {
      _webDavAutomaticReloginRetryInfoProvider = webDavAutomaticReloginRetryInfoProvider;
      _task = task;

    }

    public void IncreaseRetryCounter() => _currentRetryCount++;

    /// <summary>
    /// Both conditions must hold: the count is at most 100, and uptime is still within its
    /// threshold.
    /// </summary>
    public bool ShouldRetry() => _currentRetryCount <= _webDavAutomaticReloginRetryInfoProvider.RetryCountThreshold() && _webDavAutomaticReloginRetryInfoProvider.UpTimeIsBelowThreshold();

    /// <summary>
    /// Blocks the calling thread until the delay task completes.
    /// </summary>
    public void WaitForNextTry() => _task.Delay(_webDavAutomaticReloginRetryInfoProvider.RetryDelay()).Wait();

    /// <summary>
    /// Returns false on the first call, then true on every later call.
    /// </summary>
    public bool ShouldThrowNotAuthenticated()
    {
      if (_triggeredNotAuthenticated)
        return true;
      
      _triggeredNotAuthenticated = true;
      return false;
    }
  }
}
