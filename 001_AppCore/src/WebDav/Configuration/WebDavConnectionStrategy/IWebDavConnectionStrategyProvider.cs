/*
 * Chooses a WebDAV connection strategy depending on whether this is auto startup.
 */
namespace App.Core.WebDav.Configuration.WebDavConnectionStrategy;

public interface IWebDavConnectionStrategyProvider
{
    IWebDavConnectionStrategy GetWebDavConnectionStrategy(bool isAutoStartup);
}
