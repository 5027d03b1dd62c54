/*
 * Builds an API path by listening to a tree walk: each Enter call puts the current member's name
 * in front of the path gathered so far, and Exit does nothing. A member without a parent
 * contributes the data store's current sync root path instead of its own name.
 */
using Common.DB.Models;
using Core.Utils;
using Sync.Persistence;
using Sync.Synchronization;

namespace Sync.Crypt;

public class ApiPathBuilder : IApiPathBuilder, IWalkerListener<LocalMember>
{
    private readonly ISyncDataStore _syncDataStore;

    public ApiPathBuilder(ISyncDataStore syncDataStore)
    {
        _syncDataStore = syncDataStore;
    }

    /// <summary>
    /// Accumulates across Enter calls and is not cleared here, so a leftover value becomes the tail
    /// of the next path.
    /// </summary>
    public string? ApiPath { get; set; }

    public void Enter(LocalMember current, LocalMember? predecessor, IReadOnlyCollection<LocalMember?> successors,
        CancellationToken cancellationToken)
    {
        GuardArgumentNull(current);

        var name = SelectRelevantName(current);

        ApiPath = Prepend(name, ApiPath);
    }

    public void Exit(LocalMember current, LocalMember? predecessor, IReadOnlyCollection<LocalMember?> successors,
        CancellationToken cancellationToken)
    {
    }

    private static void GuardArgumentNull(LocalMember current)
    {
        if (current == null)
        {
            throw new ArgumentNullException(nameof(current));
        }
    }

    private string? SelectRelevantName(LocalMember current)
    {
        return current.HasParent ? current.ApiName() : _syncDataStore.CurrentApiSyncRootPath;
    }

    private static string Prepend(string? parentName, string? subPath)
    {
        // When nothing has been gathered yet, the name alone is returned. Example: with subPath
        // "b/c" and parentName "/r/", Join gives "/r//b/c" and Replace turns it into "/r/b/c".
        return subPath == null ? parentName : string.Join("/", parentName, subPath).Replace("//", "/");
    }
}
