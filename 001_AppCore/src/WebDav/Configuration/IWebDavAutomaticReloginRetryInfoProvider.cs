/*
 * Supplies the retry count, delay and uptime thresholds for automatic WebDAV relogin.
 */
namespace App.Core.WebDav.Configuration;

public interface IWebDavAutomaticReloginRetryInfoProvider
{
    int RetryCountThreshold();
    int RetryDelay();
    int UpTimeThreshold();
    bool UpTimeIsBelowThreshold();
}
