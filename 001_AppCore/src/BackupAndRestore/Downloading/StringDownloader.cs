/*
 * Downloads a remote file as a string through the backup API service. An HTTP 404 becomes
 * RemoteFileNotFoundException, which wraps the original and stores the path in Data under
 * RemoteFilePath. Every other failure propagates unchanged.
 */
using System.Net;
using Common.Exceptions;
using Core.API;
using Core.BackupAndRestore;
using Common.Extensions;

namespace App.Core.BackupAndRestore.Downloading;

public class StringDownloader : IStringDownloader
{
    private readonly IBackupApiService _backupApiService;

    public StringDownloader(IBackupApiService backupApiService)
    {
        _backupApiService = backupApiService;
    }

    public async Task<string> DownloadByPath(CancellationToken cancellationToken, string remotePath)
    {
        try
        {
            var result = await _backupApiService.ExecuteWithAccessTokenAsync(new GetFileByPath(
                cancellationToken,
                remotePath,
                0,
                0));

            return result.GetString();
        }
        catch (WebException ex) when (IsNotFoundWebException(ex))
        {
            throw new RemoteFileNotFoundException(ex)
            {
                Data = { { "RemoteFilePath", remotePath } }
            };
        }
    }

    private static bool IsNotFoundWebException(WebException webException)
    {
        // Other statuses, such as timeouts or connection failures, return false, so they are not
        // reported as a missing file.
        if (webException.Status == WebExceptionStatus.ProtocolError)
        {
            var httpResponse = webException.Response as HttpWebResponse;
            // The as-cast yields null for a non-HTTP response, and that case also counts as not
            // found = false.
            if (httpResponse != null)
            {
                return httpResponse.StatusCode == HttpStatusCode.NotFound;
            }
        }

        return false;
    }
}
