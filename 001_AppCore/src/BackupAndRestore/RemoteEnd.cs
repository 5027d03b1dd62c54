/*
 * Makes sure the current device's backup folder and its files subfolder exist on the remote,
 * creating each one that is missing.
 */
using Core.API;
using Core.BackupAndRestore;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore;

public class RemoteEnd : IRemoteEnd
{
    private readonly IBackupApiService _backupApiService;
    private readonly IBackupRemotePathProvider _backupRemotePathProvider;
    private readonly IRemoteDirectoryChecker _remoteDirectoryChecker;

    public RemoteEnd(IBackupApiService backupApiService, IBackupRemotePathProvider backupRemotePathProvider,
        IRemoteDirectoryChecker remoteDirectoryChecker)
    {
        _backupApiService = backupApiService;
        _backupRemotePathProvider = backupRemotePathProvider;
        _remoteDirectoryChecker = remoteDirectoryChecker;
    }

    public async Task Prepare()
    {
        // The device folder comes first because the files folder lives inside it, at the device
        // path plus "/files".
        await EnsureDeviceBackupDirectoryExists();
        await EnsureFilesDirectory();
    }

    private async Task EnsureFilesDirectory()
    {
        // Check before create, so calling Prepare on an existing layout sends no create request.
        if (!await _remoteDirectoryChecker.DirectoryExists(_backupRemotePathProvider.GetFilesDirectoryPath()))
        {
            await _backupApiService.ExecuteWithAccessTokenAsync(
                new CreateDirByPath(_backupRemotePathProvider.GetFilesDirectoryPath()));
        }
    }

    private async Task EnsureDeviceBackupDirectoryExists()
    {
        // The device path depends on the stored backup id and the loaded global folder path.
        if (!await _remoteDirectoryChecker.DirectoryExists(_backupRemotePathProvider.GetDeviceBackupDirectoryPath()))
        {
            await _backupApiService.ExecuteWithAccessTokenAsync(
                new CreateDirByPath(_backupRemotePathProvider.GetDeviceBackupDirectoryPath()));
        }
    }
}
