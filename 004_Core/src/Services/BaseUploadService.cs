/*
 * Uploads one byte range of an existing remote file per call. UploadRange first checks for
 * cancellation, asks the upload request size service for a limitation and waits out its pause when
 * that service says so. It then sends a nested PatchFileRange request through the API service's
 * ExecuteWithAccessTokenAsync. Only after that request returns are the sent bytes fed back to the
 * size service and to the progress reporter, so a range that fails is neither counted nor
 * reported.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Adapter;
using Common.Logging;
using Core.API;

namespace Core.Services
{
    /// <summary>
    /// Writes ranges of a remote file that already exists, pausing first when the request size
    /// service asks for it, and reports the sent bytes to the throttling and to the progress.
    /// </summary>
    public abstract class BaseUploadService : IUploadService
    {
        private readonly ILogger _logger;
        private readonly IUploadRequestSizeService _uploadRequestSizeService;
        private readonly ITask _task;
        private readonly IBaseApiService _apiService;
        private readonly IUploadProgress _uploadProgress;

        protected BaseUploadService(ILogger logger, IUploadRequestSizeService uploadRequestSizeService, ITask task,
            IBaseApiService apiService, IUploadProgress uploadProgress)
        {
            _logger = logger;
            _uploadRequestSizeService = uploadRequestSizeService;
            _task = task;
            _apiService = apiService;
            _uploadProgress = uploadProgress;
        }

        /// <summary>
        /// position is the byte offset in the remote file where buffer is written; mtime is passed
        /// to the request unchanged.
        /// </summary>
        public async Task UploadRange(CancellationToken cancellationToken, string pid, long position, byte[] buffer, long mtime = 0)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var limitation = _uploadRequestSizeService.GetAllowedUploadRequestSize();
            // The pause length goes back to the same service, which decides whether to wait; the
            // wait also takes the cancellation token, so a cancel during the pause ends the call.
            if (_uploadRequestSizeService.ShouldPerformPause(limitation.PauseMilliseconds))
            {
                await _task.Delay(limitation.PauseMilliseconds, cancellationToken);
            }

            try
            {
                await _apiService.ExecuteWithAccessTokenAsync(new PatchFileRange(pid, position, buffer, mtime));
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // The filter above lets cancellation through without logging; any other failure is
                // logged with its size, offset and pid and then rethrown as it is.
                _logger.Warn($"UploadRange: Failed to upload {buffer.Length} bytes at {position} of pid {pid}", ex);
                throw;
            }

            // Reached only on success, so throttling and progress count just the bytes the server
            // took.
            _uploadRequestSizeService.UpdateUploadedBytes(buffer.Length);
            _uploadProgress.Report(buffer.Length);
        }

        /// <summary>
        /// PATCH /file: writes the body into the file with the given pid at the given offset; an
        /// mtime of 0 leaves the file's time as the server sets it.
        /// </summary>
        public class PatchFileRange : BaseMethod<FileResponse>
        {
            private readonly string _pid;
            private readonly long _offset;
            private readonly byte[] _buffer;
            private readonly long _mtime;

            public PatchFileRange(string pid, long offset, byte[] buffer, long mtime)
            {
                _pid = pid;
                _offset = offset;
                _buffer = buffer;
                _mtime = mtime;
            }

            public override async Task<FileResponse> ExecuteAsync()
            {
                Guard.ArgumentNull(_pid, "pid");
                Guard.ArgumentNull(_buffer, "buffer");
                // The pid is escaped for the query string, and offset and mtime fill the other
                // placeholders of ApiUrl: pid "a b", offset 5242880 and mtime 0 give
                // ...?pid=a%20b&offset=5242880&mtime=0.
                var uri = new Uri(string.Format(ApiUrl, Uri.EscapeDataString(_pid), _offset, _mtime), UriKind.Absolute);
                var request = CreateRequest(uri);
                request.ContentType = "application/octet-stream";
                request.ContentLength = _buffer.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(_buffer, 0, _buffer.Length);
                }

                return await HandleAsyncResponse(request);
            }

            public override string ApiUrl => FenbeNixApiParams.ApiUri + "/file?pid={0}&offset={1}&mtime={2}";

            public override HttpMethod HttpMethod => HttpMethod.Patch;
        }
    }
}
