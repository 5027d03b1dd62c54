/*
 * Downloads a remote file's content in byte ranges, either into an existing local file or into an
 * in-memory array. Each public entry point validates its arguments, stores the identifier, range,
 * token and request kind in instance fields through SetDownloadProperties, and then loops until
 * _curPosition reaches _end. On each pass, ProcessDownloading asks the request-size service how
 * large the next chunk may be and whether to pause first, and DownloadChunkWithTryCount fetches
 * that chunk through the API with retries. The caller then writes or appends the chunk and
 * advances the position. Because this state lives in fields, one instance can run only one
 * download at a time; a second call resets the shared position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Common.Adapter;
using Common.Enumerations;
using Common.Exceptions;
using Common.Extensions;
using Common.Logging;
using Core.API;

namespace Core.Services
{
    public abstract class BaseDownloadService : IDownloadService
    {
        /// <summary>
        /// Number of API attempts per chunk. Only a WebException that is not a lost connection uses
        /// up an attempt; every other failure leaves on the first attempt.
        /// </summary>
        private const int MaxTryCount = 3;

        /// <summary>
        /// Chooses which request GetApiMethod builds: one addressed by path or one addressed by
        /// pid.
        /// </summary>
        internal enum DownloadType
        {
            ByPath,
            ByPid
        }

        private readonly ILogger _logger;
        private readonly IBaseApiService _apiService;
        private readonly IDownloadRequestSizeService _downloadRequestSizeService;
        private readonly ITask _task;
        private readonly IDownloadProgress _downloadProgress;
        private readonly IFileStreamFactory _fileStreamFactory;
        private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;

        /// <summary>
        /// Per-download state written by SetDownloadProperties and read by ProcessDownloading,
        /// DownloadChunkWithTryCount and GetApiMethod. _end is exclusive and _curPosition is the
        /// next byte to fetch.
        /// </summary>
        private DownloadType _downloadType;
        private string _fileIdentifier;
        private long _curPosition;
        private long _end;
        CancellationToken _ct;

        protected BaseDownloadService(
            ILogger logger,
            IBaseApiService apiService,
            IDownloadRequestSizeService downloadRequestSizeService,
            ITask task,
            IDownloadProgress downloadProgress,
            IFileStreamFactory fileStreamFactory,
            IWebExceptionAnalyzer webExceptionAnalyzer)
        {
            _logger = logger;
            _apiService = apiService;
            _downloadRequestSizeService = downloadRequestSizeService;
            this._task = task;
            this._downloadProgress = downloadProgress;
            this._fileStreamFactory = fileStreamFactory;
            this._webExceptionAnalyzer = webExceptionAnalyzer;
        }

        /// <summary>
        /// Fetches the next chunk, clamped so it never runs past _end. For example, with
        /// _curPosition 1000, _end 1500 and an allowed size of 1024, it requests 500 bytes with
        /// rangeTo 1499, because the range end is inclusive.
        /// </summary>
        private async Task<byte[]> ProcessDownloading()
        {
            var requestProperties = _downloadRequestSizeService.GetAllowedDownloadRequestSize();
            requestProperties.RequestSize = Math.Min(requestProperties.RequestSize, _end - _curPosition);
            if (_downloadRequestSizeService.ShouldPerformPause(requestProperties.PauseMilliseconds))
            {
                await _task.Delay(requestProperties.PauseMilliseconds);
            }
            var currentBytesToRead = requestProperties.RequestSize;
            var rangeTo = _curPosition + currentBytesToRead - 1;
            var downloadedChunk = await DownloadChunkWithTryCount(rangeTo);
            var downloadedBytes = downloadedChunk.Length;
            
            // The request-size service is told the real byte count before the size check, so it
            // sees short reads even when the check below throws.
            _downloadRequestSizeService.UpdateDownloadedBytes(downloadedBytes);
            ThrowExceptionIfDownloadedDifferentAmountOfBytes(downloadedBytes, currentBytesToRead);
            return downloadedChunk;
        }

        /// <summary>
        /// A chunk of the wrong length aborts the whole download. The partial data is not retried
        /// or resumed.
        /// </summary>
        private void ThrowExceptionIfDownloadedDifferentAmountOfBytes(int downloaded, long chunkSize)
        {
            if (downloaded != chunkSize)
            {
                var message = $"Downloaded another amount of bytes, then requested: Downloaded => {downloaded} bytes, expected => {chunkSize} bytes";
                _logger.Warn(message);
                throw new DownloadFileFailedException(message, OperationExecutionError.DownloadFileException);
            }
        }

        /// <summary>
        /// The offset may run from 0 to fileSize inclusive. When offset equals fileSize, the write
        /// loop does not run at all. A zero fileSize returns before the offset is checked, so any
        /// offset is accepted in that case.
        /// </summary>
        public async Task DownloadFileContentByPath(CancellationToken ct, string existingFilePath, string path, long offset, long fileSize)
        {
            ct.ThrowIfCancellationRequested();

            ValidateParameters(path, fileSize);
            if (fileSize == 0)
            {
                return;
            }

            if (offset < 0 || offset > fileSize)
            {
                throw new ArgumentException($"Invalid offset '{offset}' for fileSize '{fileSize}')");
            }

            SetDownloadProperties(ct, offset, path, fileSize, DownloadType.ByPath);
            await WriteFileInternal(ct, existingFilePath);
        }

        /// <summary>
        /// Always starts at byte 0 and fetches the whole file by pid.
        /// </summary>
        public async Task DownloadFileContent(CancellationToken ct, string existingFilePath, string pid, long fileSize)
        {
            ct.ThrowIfCancellationRequested();

            ValidateParameters(pid, fileSize);
            if (fileSize == 0)
            {
                return;
            }

            SetDownloadProperties(ct, 0, pid, fileSize, DownloadType.ByPid);
            await WriteFileInternal(ct, existingFilePath);
        }

        /// <summary>
        /// Cancellation is checked both before and after each network call, so a chunk that arrives
        /// after cancellation is never written. The position and the progress report advance only
        /// after the write succeeds.
        /// </summary>
        private async Task WriteFileInternal(CancellationToken ct, string existingFilePath)
        {
            while (_curPosition < _end)
            {
                ct.ThrowIfCancellationRequested();
                
                var buffer = await ProcessDownloading();
                
                ct.ThrowIfCancellationRequested();
                
                WriteToFile(existingFilePath, buffer);
                _curPosition += buffer.Length;
                
                _downloadProgress.Report(buffer.Length);
            }
        }

        private void SetDownloadProperties(CancellationToken ct, long begin, string fileIdentifier, long end, DownloadType downloadType)
        {
            _fileIdentifier = fileIdentifier;
            _curPosition = begin;
            _end = end;
            _ct = ct;
            _downloadType = downloadType;
        }

        /// <summary>
        /// Opens the file again for every chunk and writes at _curPosition, so the data lands at
        /// its absolute offset. FileMode.Open requires the file to exist already. A disk-full
        /// IOException becomes InsufficientDiskSpaceException; every other failure is logged and
        /// wrapped in DownloadFileFailedException.
        /// </summary>
        private void WriteToFile(string existingFilePath, byte[] downloadedBytes)
        {
            try
            {
                using var fs = OpenNewFileStream(existingFilePath);
                fs.Seek(_curPosition, SeekOrigin.Begin);
                fs.Write(downloadedBytes, 0, downloadedBytes.Length);
            }
            catch (IOException ex) when (ex.IsInsufficientDiskSpace())
            {
                throw new InsufficientDiskSpaceException();
            }
            catch (IOException ex)
            {
                string message = "Failed to write into file " + existingFilePath;
                _logger.Info(message, ex);
                throw new DownloadFileFailedException(message,ex,OperationExecutionError.DownloadFileException);
            }
            catch (Exception ex)
            {
                string message = "Failed to write into file " + existingFilePath;
                _logger.Info(message, ex);
                throw new DownloadFileFailedException(message,ex,OperationExecutionError.DownloadFileException);
            }
        }

        private IFileStream OpenNewFileStream(string existingFilePath)
        {
            // The sharing flags let other handles read, write or delete the file while a chunk is
            // being written.
            return _fileStreamFactory.NewFileStream(
                existingFilePath,
                FileMode.Open,
                FileAccess.Write,
                FileShare.ReadWrite | FileShare.Delete);
        }

        /// <summary>
        /// Returns the bytes from begin up to begin + bytesToRead; for example, begin 100 and
        /// bytesToRead 50 set _end to 150. The upper end is not checked against the file size here.
        /// A zero length returns an empty array without calling the API.
        /// </summary>
        public async Task<byte[]> DownloadRange(CancellationToken ct, string pid, long begin, long bytesToRead)
        {
            ct.ThrowIfCancellationRequested();
        
            ValidateParameters(pid, bytesToRead);
            if (bytesToRead == 0)
            {
                return Array.Empty<byte>();
            }

            if (begin < 0)
            {
                throw new ArgumentException($"Begin range cannot be negative. Begin range = {begin})");
            }

            var end = begin + bytesToRead;
            SetDownloadProperties(ct, begin, pid, end, DownloadType.ByPid);

            // Concat builds a lazy chain of sequences, and it is materialised only once, by
            // ToArray after the loop.
            IEnumerable<byte> requestedRange = new List<byte>();
            while (_curPosition < _end)
            {
                ct.ThrowIfCancellationRequested();
                var buffer = await ProcessDownloading();
                ct.ThrowIfCancellationRequested();
                _downloadProgress.Report(buffer.Length);
                requestedRange = requestedRange.Concat(buffer);
                _curPosition += buffer.Length;
            }

            return requestedRange.ToArray();
        }

        /// <summary>
        /// A null, empty or whitespace identifier is rejected. A length of zero passes and is
        /// handled by each caller as "nothing to do".
        /// </summary>
        private static void ValidateParameters(string identifier, long bytesToProceed)
        {
            if (string.IsNullOrWhiteSpace(identifier))
            {
                throw new ArgumentException("file identifier is not defined in download method");
            }

            if (bytesToProceed < 0)
            {
                throw new ArgumentException("bytesToProceed cannot be negative");
            }
        }
        
        /// <summary>
        /// Retries only a WebException that the analyzer does not classify as a lost connection,
        /// and it retries immediately, with no delay. Cancellation, lost connection and
        /// TimeoutException are rethrown as they are. An IOException caused by a socket error
        /// rethrows the inner SocketException. Any other exception is wrapped and thrown at once.
        /// If all three attempts fail with retriable errors, DownloadFileFailedException is thrown.
        /// </summary>
        private async Task<byte[]> DownloadChunkWithTryCount(long rangeTo)
        {
            var tryCount = MaxTryCount;

            while (tryCount > 0)
            {
                tryCount--;

                try
                {
                    _ct.ThrowIfCancellationRequested();
                    return await _apiService.ExecuteWithAccessTokenAsync<byte[]>(GetApiMethod(rangeTo));
                }
                catch (OperationCanceledException)
                {
                    _logger.Info("DownloadChunk: Task was cancelled by the user for pid or path " + _fileIdentifier);
                    throw;
                }
                catch (WebException ex) when(_webExceptionAnalyzer.IsInternetConnectionLost(ex))
                {
                    _logger.Warn($"DownloadChunk: Failed to download data. Block at {_curPosition}, pid or path {_fileIdentifier}", ex);
                    throw;
                }
                catch (WebException wEx)
                {
                    var httpStatus = _webExceptionAnalyzer.ExtractHttpStatusCode(wEx);
                    _logger.Warn($"DownloadChunk: Failed to download data block at {_curPosition}, pid or path {_fileIdentifier} with statusCode {httpStatus}. Retry");
                }
                catch (IOException ioException) when(ExceptionWasCausedBySocketException(ioException))
                {
                    throw ExtractSocketException(ioException);
                }
                catch(TimeoutException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    string message = $"DownloadChunk: Failed to download data block at {_curPosition}, pid or path {_fileIdentifier}";
                    this._logger.Warn(message, ex);
                    throw new DownloadFileFailedException(message, ex, OperationExecutionError.DownloadFileException);
                }
            }

            var finalExceptionMessage = $"DownloadChunk: Exceeded try count for dowloading block at {this._curPosition}, pid or path {this._fileIdentifier}";
            this._logger.Info(finalExceptionMessage);
            throw new DownloadFileFailedException(finalExceptionMessage, OperationExecutionError.DownloadFileException);
        }

        private static Exception ExtractSocketException(IOException ioException)
        {
            return ioException.InnerException;
        }

        /// <summary>
        /// Uses an exact type comparison, so an inner exception of a type derived from
        /// SocketException does not match.
        /// </summary>
        private static bool ExceptionWasCausedBySocketException(IOException ioException)
        {
            return ioException.InnerException?.GetType() == typeof(System.Net.Sockets.SocketException);
        }

        /// <summary>
        /// Any value other than ByPath falls through to a pid request, which starts at the current
        /// position and ends at the inclusive rangeTo.
        /// </summary>
        private GetFile GetApiMethod(long rangeTo)
        {
            return _downloadType switch
            {
                DownloadType.ByPath => new GetFileByPath(_ct, _fileIdentifier, _curPosition, rangeTo),
                _ => new GetFileByPid(_ct, _fileIdentifier, _curPosition, rangeTo),
            };
        }
    }
}
