/*
 * Creates a remote file for a local member under a parent pid, and separately uploads file
 * content.
 */
using System.Threading.Tasks;

using Common.DB.Models;

namespace Sync.SyncTemplates;

public interface ICreateFileRemotelyTemplate
{
    Task<HandleFileFolderResult> CreateAsync(CancellationToken ct, string filePath, string parentPid, LocalMember localMember, long mtime);

    Task UploadFileContent();
}
