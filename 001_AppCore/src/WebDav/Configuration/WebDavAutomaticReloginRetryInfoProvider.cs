/*
 * Supplies fixed limits for automatic WebDav reconnection: up to 100 retries, a delay value of
 * 5000 between tries, and an uptime cutoff of 300000 compared with the environment's tick count.
 */
using Common.Adapter;

namespace App.Core.WebDav.Configuration
{
  public class WebDavAutomaticReloginRetryInfoProvider : IWebDavAutomaticReloginRetryInfoProvider
  {
    private readonly IEnvironment _environment;

    public WebDavAutomaticReloginRetryInfoProvider(IEnvironment environment)
    {
      _environment = environment;
    }

    public int RetryCountThreshold()
    {
      return 100;
    }

    public int RetryDelay()
    {
      return 5000;
    }

    public int UpTimeThreshold()
    {
      return 300000;
    }

    public bool UpTimeIsBelowThreshold()
    {
      // True while the tick count is at or below 300000, including exactly 300000.
      return _environment.TickCount() <= UpTimeThreshold();
    }
  }
}
