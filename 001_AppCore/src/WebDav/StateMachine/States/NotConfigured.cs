/*
 * WebDav state for a user with the feature on but no configuration. Saving moves to Configured,
 * disabling to FeatureDisabled and uninitializing to FeatureNotAvailable; other triggers are
 * ignored.
 */
namespace App.Core.WebDav.StateMachine.States
{
  public class NotConfigured : IState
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
      Context.GotoState(WebDavStates.Configured);
    }

    public void ConfigurationDeleted()
    {
    }

    public void ConfigurationUpdated()
    {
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
