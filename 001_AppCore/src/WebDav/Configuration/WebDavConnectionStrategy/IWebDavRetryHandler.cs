/*
 * Counts WebDAV retries, decides whether to retry or to throw not-authenticated, and waits between
 * tries.
 */
namespace App.Core.WebDav.Configuration.WebDavConnectionStrategy;

public interface IWebDavRetryHandler
{
    void IncreaseRetryCounter();

    bool ShouldRetry();

    void WaitForNextTry();

    bool ShouldThrowNotAuthenticated();
}
