/*
 * Declares how a local file is patched from its remote data, split by level: levels 0 or 1 need
 * the member, content key, path and token, while level 2 or higher also needs a CloudMember.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.DB.Models;
using Common.Infrastructure;
using Crypt;
using Sync.Persistence;
using Sync.Persistence.DataTransferObjects;
using Sync.Synchronization;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncTemplates.Crypt
{
    public interface ICryptR2LPatcher
    {
        Task PatchLevel0Or1File(ApiMember apiMember, ContentKey fileKey, string filePath, CancellationToken ct);
        Task PatchLevel2OrHigherFile(ApiMember apiMember, ContentKey fileKey, string filePath, CancellationToken ct, CloudMember cloudMember);
    }
}
