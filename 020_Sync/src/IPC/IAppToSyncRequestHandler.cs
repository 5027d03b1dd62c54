namespace Sync.IPC;

/// <summary>
/// The handler of the requests the desktop app sends to the sync process, registered under its own
/// name beside the communication contract it serves.
/// </summary>
public interface IAppToSyncRequestHandler
{
}
