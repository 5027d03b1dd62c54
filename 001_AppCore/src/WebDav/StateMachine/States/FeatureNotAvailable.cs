/*
 * Starting WebDav state before the feature is set up. EnableFeature reads the current user and
 * routes to FeatureDisabled, NotConfigured, IsOffline or Configured; every other trigger is
 * ignored.
 */
using Common.UserManagement;
using App.Core.WebDav.Configuration;
using Core.Services;

namespace App.Core.WebDav.StateMachine.States
{
  public class FeatureNotAvailable : IState
  {
    private readonly IUserCache _userCache;
    private readonly IWebDavManager _webDavManager;
    private readonly IInternetConnectionTester _internetConnectionTester;

    public IWebDavStateContext Context { get; set; }

    public FeatureNotAvailable(IUserCache userCache, IWebDavManager webDavManager, IInternetConnectionTester internetConnectionTester)
    {
      _userCache = userCache;
      _webDavManager = webDavManager;
      _internetConnectionTester = internetConnectionTester;
    }

    public void Enter()
    {
    }

    public void EnableFeature()
    {
      InMemoryUser currentUser = _userCache.GetCurrentUser();

      // Users without the feature stay in this state.
      if (!currentUser.HasWebDavFeature)
      {
        return;
      }
      if (!currentUser.IsWebDavFeatureEnabled)
      {
        Context.GotoState(WebDavStates.FeatureDisabled);
      }
      else
      {
        // Example: with the feature enabled, a config present and the user online, a remap starts
        // and the state moves to Configured. The same user offline moves to IsOffline, which
        // remaps on reconnect.
        if (_webDavManager.IsWebDavConfiguredForCurrentUser())
        {
          if (IsOnline())
          {
            // ReMapDrive returns right away, so Configured is entered without waiting for the
            // remap to succeed.
            _webDavManager.ReMapDrive();
          }
          else
          {
            Context.GotoState(WebDavStates.IsOffline);
            return;
          }
          
          Context.GotoState(WebDavStates.Configured);
        }
        else
        {
          Context.GotoState(WebDavStates.NotConfigured);
        }
      }
    }

    public bool IsOnline()
    {
      // MaxDelayInMilliSeconds = 1 because we need an immediate result and not wait for a "Online"
      return _internetConnectionTester.IsOnline(1);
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
      // nothing to do
    }
  }
}
