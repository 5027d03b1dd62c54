namespace App.Core.App;

/// <summary>
/// Listens to the events the running app reacts to; Unsubscribe undoes Subscribe.
/// </summary>
public interface ISyncClientAppEventListener
{
    void SubscribeToEvents();

    void UnsubscribeFromEvents();
}
