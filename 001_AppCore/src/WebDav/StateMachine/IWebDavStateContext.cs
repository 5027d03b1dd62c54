/*
 * Defines the WebDAV states and a context that holds the current one and moves between states with
 * GotoState. The context raises PropertyChanged, and its event methods mirror those of IState.
 * FeatureNotAvailable is zero, the value of an unset field.
 */
using System.ComponentModel;

namespace App.Core.WebDav.StateMachine;

public enum WebDavStates
{
    FeatureNotAvailable,
    FeatureDisabled,
    NotConfigured,
    Configured,
    IsOffline
}

public interface IWebDavStateContext : INotifyPropertyChanged
{
    WebDavStates State { get; }

    void Initialize();

    void GotoState(WebDavStates nextState);

    void EnableFeature();

    void ConfigurationSaved();

    void ConfigurationDeleted();

    void ConfigurationUpdated();

    void DisableFeature();

    void UninitializeFeature();
}
