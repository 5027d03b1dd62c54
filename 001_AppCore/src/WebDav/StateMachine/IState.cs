/*
 * One WebDAV state that holds its Context, with Enter plus one method for each feature or
 * configuration event.
 */
namespace App.Core.WebDav.StateMachine;

public interface IState
{
    IWebDavStateContext Context { get; set; }

    void Enter();

    void EnableFeature();

    void ConfigurationSaved();

    void ConfigurationDeleted();

    void ConfigurationUpdated();

    void DisableFeature();

    void UninitializeFeature();
}
