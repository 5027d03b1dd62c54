/*
 * Declares remote update steps for a file: reading a local member's size, patching with
 * cancellation, and truncating to a new size and mtime.
 */
using Common.DB.Models;
using System;
using System.Threading.Tasks;

namespace Sync.SyncTemplates
{
    public interface IUpdateFileRemotelyStrategy
    {
        long GetLocalMemberSize(LocalMember localMember);
        Task PatchL2R(ApiMember apiMember, LocalMember localMember, System.Threading.CancellationToken cancellationToken);
        Task TruncateFile(ApiMember apiMember, long newFileSize, DateTime mtime);
    }
}
