/*
 * Holds a settable flag telling whether a resync has been requested.
 */
namespace Sync.SyncEngine;

public class ResyncRequest : IResyncRequest
{
    public bool IsRequested { get; set; }
}
