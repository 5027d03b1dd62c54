namespace App.Core.App;

/// <summary>
/// The product's reactions to global and session events, for as long as the app runs.
/// </summary>
public interface IEventListener
{
    void SubscribeToEvents();

    void UnsubscribeFromEvents();
}
