using Common.DB.Models;
using Sync.Synchronization;
using Sync.Persistence;

namespace Sync.Services;

/// <summary>
/// Commits the DB writes of a sync step and marks its hashes valid, once per pass.
/// </summary>
public interface ISyncMemberFinalizationService
{
    /// <summary>
    /// Commits DB writes and sets hashes to valid for already processed local members in structural hierarchy (download, empty folder, ...)
    /// </summary>
    /// <param name="session"></param>
    void FinalizeSyncPass1(SyncPassWorkItem session);

    /// <summary>
    ///  Commits DB writes and sets hashes to valid for given <paramref name="localMember"/>
    /// </summary>
    /// <param name="localMember"></param>
    /// <param name="syncOperationResult"></param>
    /// <param name="localMemberPath"></param>
    void FinalizeSyncPass2(LocalMember localMember, SyncOperationResult syncOperationResult, string localMemberPath);

    /// <summary>
    /// Performes synchronization of hashes for R2L delete actions.
    /// </summary>
    /// <param name="localMember"></param>
    /// <param name="result"></param>
    /// <param name="localMemberPath"></param>
    void FinalizeR2LDelete(LocalMember localMember, SyncOperationResult result, string localMemberPath);
}
