using Core.API;

namespace Core.BackupAndRestore;

/// <summary>
/// Directory listings of the backup folders on the server.
/// </summary>
public interface IBackupDirInfoProvider
{
    Task<GetDirInfoResponse> GetDirInfoByPath(string path, bool loadMembers = false);
}
