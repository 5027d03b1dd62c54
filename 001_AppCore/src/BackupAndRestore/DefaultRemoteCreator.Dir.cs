using System.Threading.Tasks;
using Core.API;

namespace App.Core.BackupAndRestore;

public partial class DefaultRemoteCreator
{
    /// <summary>
    /// Creates the remote folder that mirrors the local folder, at the path the path mapper gives.
    /// </summary>
    public async Task CreateDir(string localPath)
    {
        var remotePath = _pathMapper.LocalAbsoluteToRemoteRelative(localPath);
        await _backupApiService.ExecuteWithAccessTokenAsync(new CreateDirByPath(remotePath));
    }
}
