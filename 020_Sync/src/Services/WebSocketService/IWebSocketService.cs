using Common.Enumerations;
using Sync.WebSocket;

namespace Sync.Services.WebSocketService;

/// <summary>
/// Keeps the subscriptions used by the web socket in step with the server.
/// </summary>
public interface IWebSocketService
{
    /// <summary>
    /// Resets DbChangeType of all subscriptions.
    /// They must be reseted after connecting with the websocket server,
    /// because we must load all changes that have been while we were offline.
    /// </summary>
    public void Reset();

    /// <summary>
    /// Gets all Subscriptions already prepared for websocket subscription.
    /// </summary>
    /// <returns>
    /// All PIDs to which the websocket be basicly have to be subscribed. 
    /// </returns>
    IEnumerable<string> GetPidsToSubscribe();

    /// <summary>
    /// Updates root chash and quota if doorbell message contains fsid or quota or a tld chash that has changed.
    /// </summary>
    /// <param name="doorBellEventArgs"></param>
    /// <returns></returns>
    Task UpdateQuotaIfChangedTldChash(DoorBellMessageReceivedEventArgs doorBellEventArgs);
}
