/*
 * Declares checks on whether crypt metadata should be attached or downloaded, and ways to attach
 * it to an ApiMember from the API or from a local member.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Common.DB.Models;
using Sync.Synchronization.SyncEngine;

namespace Sync.Crypt;

public interface IMetadataCollector
{
    bool ShouldAttachCryptMetadata(ApiMember apiMember);
    bool ShouldDownloadMetadataThatHaveBeenCleanedUp(LocalMember localMember, ISyncSession syncSession);

    bool ShouldDownloadCryptMetaData(ApiMember apiMember, CloudMember cloudMember, LocalMember localMember,
        IDictionary<string, ApiMember> currentLevelApiMember);

    Task AttachCryptMetadataFromApi(ApiMember apiMember);
    /// <summary>
    /// When caller is omitted, CallerMemberName fills it with the name of the calling method or
    /// property.
    /// </summary>
    Task AttachMissingCryptMetadataFromApi(ApiMember apiMember, CloudMember cloudMember, LocalMember localMember,
        [CallerMemberName] string caller = null);

    void AttachCryptMetadataFromLocalMember(ApiMember apiMember, LocalMember correspondingLocalMember);
}
