/*
 * Tells whether a remote directory exists by requesting its info and treating only an HTTP 404 as
 * absent.
 */
using Core.BackupAndRestore;
using Core.API;
using System.Net;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore;

public class RemoteDirectoryChecker : IRemoteDirectoryChecker
{
    private readonly IBackupDirInfoProvider _backupDirInfoProvider;

    public RemoteDirectoryChecker(IBackupDirInfoProvider backupDirInfoProvider)
    {
        _backupDirInfoProvider = backupDirInfoProvider;
    }

    public async Task<bool> DirectoryExists(string apiPath)
    {
        try
        {
            await _backupDirInfoProvider.GetDirInfoByPath(apiPath);
            return true;
        }
        catch (WebException ex) when (IsNotFoundWebException(ex))
        {
            // Any other error, including other HTTP statuses, propagates to the caller.
            return false;
        }
    }

    private static bool IsNotFoundWebException(WebException ex)
    {
        // Both checks are needed: only protocol errors carry an HTTP response whose status code
        // can be read.
        return ex.Status == WebExceptionStatus.ProtocolError &&
               (ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound;
    }
}
