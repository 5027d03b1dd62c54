/*
 * Turns the WebDAV feature on and off by forwarding calls to the shared IWebDavStateContext:
 * EnableFeature goes to its EnableFeature, and Deactivate goes to UninitializeFeature.
 */
using App.Core.WebDav;
using App.Core.WebDav.StateMachine;


namespace Pririnor.App.WebDav
{
  public class WebDavFeatureToggle : IWebDavFeatureToggle
  {
    private readonly IWebDavStateContext _webDavStateContext;

    public WebDavFeatureToggle(IWebDavStateContext webDavStateContext)
    {
      _webDavStateContext = webDavStateContext;
    }

    public void EnableFeature()
    {
      _webDavStateContext.EnableFeature();
    }

    public void Deactivate()
    {
      _webDavStateContext.UninitializeFeature();
    }
  }
}
