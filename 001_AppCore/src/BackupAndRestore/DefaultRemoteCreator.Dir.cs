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
        // Outside Windows the root "/" stands where a drive does, and maps to the files folder itself.
        if (localPath == "/") return;
        var remotePath = _pathMapper.LocalAbsoluteToRemoteRelative(localPath);
        await _backupApiService.ExecuteWithAccessTokenAsync(new CreateDirByPath(remotePath));
    }
}
