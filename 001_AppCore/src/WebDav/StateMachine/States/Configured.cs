/*
 * WebDav state for a user whose configuration exists. Deleting moves to NotConfigured and an
 * update re-enters Configured. Disabling moves to FeatureDisabled and uninitializing to
 * FeatureNotAvailable; other triggers are ignored.
 */
namespace App.Core.WebDav.StateMachine.States
{
  public class Configured : IState
  {
    public IWebDavStateContext Context { get; set; }

    public void Enter()
    {
    }

    public void EnableFeature()
    {
    }

    public void ConfigurationSaved()
    {
    }

    public void ConfigurationDeleted()
    {
      Context.GotoState(WebDavStates.NotConfigured);
    }

    public void ConfigurationUpdated()
    {
      Context.GotoState(WebDavStates.Configured);
    }

    public void DisableFeature()
    {
      Context.GotoState(WebDavStates.FeatureDisabled);
    }

    public void UninitializeFeature()
    {
      Context.GotoState(WebDavStates.FeatureNotAvailable);
    }
  }
}
