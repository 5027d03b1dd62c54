/*
 * WebDav state used when a configured drive could not be remapped for lack of connection. Entering
 * it subscribes to reconnect events and starts waiting. A reconnect remaps the drive and moves to
 * Configured, while UninitializeFeature stops the wait and moves to FeatureNotAvailable.
 */
using Core.Services;
using App.Core.WebDav.Configuration;

namespace App.Core.WebDav.StateMachine.States
{
  public class IsOffline : IState
  {
    private readonly IInternetConnectionTester _internetConnectionTester;
    private readonly IWebDavManager _webDavManager;

    public IWebDavStateContext Context { get; set; }

    public IsOffline(IInternetConnectionTester internetConnectionTester, IWebDavManager webDavManager)
    {
      _internetConnectionTester = internetConnectionTester;
      _webDavManager = webDavManager;
    }

    public void Enter()
    {
      _internetConnectionTester.OnReconnect += ActionOnReconnect;
      _internetConnectionTester.BeginWaitingForReconnect();
    }

    public void ActionOnReconnect()
    {
      _webDavManager.ReMapDrive();
      Leave(WebDavStates.Configured);
    }

    /// <summary>
    /// Unsubscribing and cancelling before the state change keeps a later reconnect from remapping
    /// again after this state is left.
    /// </summary>
    public void Leave(WebDavStates nextState)
    {
      _internetConnectionTester.OnReconnect -= ActionOnReconnect;
      _internetConnectionTester.CancelWaitingForReconnect();
      Context.GotoState(nextState);
    }

    public void EnableFeature()
    {
      // nothing to do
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
      Leave(WebDavStates.FeatureNotAvailable);
    }
  }
}
