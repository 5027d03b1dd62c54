/*
 * Enables or deactivates the WebDAV feature.
 */
namespace App.Core.WebDav;

public interface IWebDavFeatureToggle
{
    void EnableFeature();
    void Deactivate();
}
