/*
 * WebDav state for a user who has the feature turned off. Only EnableFeature and
 * UninitializeFeature act here; other triggers are ignored.
 */
using Common.UserManagement;
using App.Core.WebDav.Configuration;

namespace App.Core.WebDav.StateMachine.States
{
  public class FeatureDisabled : IState
  {
    private readonly IUserCache _userCache;
    private readonly IWebDavManager _webDavManager;

    public FeatureDisabled(IUserCache userCache, IWebDavManager webDavManager)
    {
      _userCache = userCache;
      _webDavManager = webDavManager;
    }

    public IWebDavStateContext Context { get; set; }

    public void Enter()
    {
    }

    public void EnableFeature()
    {
      // Nothing happens unless the user's flag is now on. Then the presence of a config picks
      // Configured or NotConfigured, with no online check or remap as in FeatureNotAvailable.
      if (_userCache.GetCurrentUser().IsWebDavFeatureEnabled)
      {
        Context.GotoState(_webDavManager.IsWebDavConfiguredForCurrentUser() ? WebDavStates.Configured : WebDavStates.NotConfigured);
      }
    }

    public void ConfigurationSaved()
    {
    }

    public void ConfigurationDeleted()
    {
    }

    public void ConfigurationUpdated()
    {
    }

    public void DisableFeature()
    {
    }

    public void UninitializeFeature()
    {
      Context.GotoState(WebDavStates.FeatureNotAvailable);
    }
  }
}
