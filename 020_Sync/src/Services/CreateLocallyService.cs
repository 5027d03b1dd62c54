/*
 * Creates a remote member on the local disk: files go to the local file creator, folders to the
 * local folder creator. Most failures become a Failed SyncOperationResult, usually with an error
 * recorded against the ApiMember. Timeouts are turned into an ApiException marking the service
 * unavailable, and cancellation propagates unchanged. A file that changed locally during the
 * nested modify yields Failed with SkipSyncPass1 set and no recorded error.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Common.DB.Models;
using Common.Enumerations;
using Common.Exceptions;
using Common.Logging;
using Core.API;
using Core.Services;
using Sync.Crypt.Exceptions;
using Sync.Synchronization;
using Sync.Synchronization.SyncTemplates;
using Sync.SyncTemplates.Plain;
using Sync.Synchronization.SyncEngine;
using Sync.SyncEngine;

namespace Sync.Services
{
    public class CreateLocallyService : ICreateLocallyService
    {
        private readonly ILocalFileCreator _localFileCreator;
        private readonly ILocalFolderCreator _localFolderCreator;
        private readonly ILogger _logger;
        private readonly ISyncErrorController _syncErrorController;
        private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;

        public CreateLocallyService(ILogger logger, ILocalFileCreator localFileCreator, ISyncErrorController syncErrorController,
            IWebExceptionAnalyzer webExceptionAnalyzer, ILocalFolderCreator localFolderCreator)
        {
            _logger = logger;
            _localFileCreator = localFileCreator;
            _syncErrorController = syncErrorController;
            _webExceptionAnalyzer = webExceptionAnalyzer;
            _localFolderCreator = localFolderCreator;
        }

        public async Task<SyncOperationResult> Create(ApiMember apiMember, LocalMember parentLocalMember, CancellationToken ct)
        {
            try
            {
                // Only folder creation marks the member modified. CreatedHandler uses the flag to
                // refresh overlay icons, so a successful file download leaves it false.
                var isMemberModified = false;
                if (apiMember.IsFile)
                {
                    await _localFileCreator.CreateFile(apiMember, parentLocalMember.Id, ct);
                }
                else
                {
                    await _localFolderCreator.CreateFolderAsync(apiMember, parentLocalMember);
                    isMemberModified = true;
                }

                return new SyncOperationResult
                {
                    OperationExecutionResult = OperationExecutionResult.Succeeded,
                    IsMemberModified = isMemberModified
                };
            }
            catch (System.IO.PathTooLongException)
            {
                // A path that is too long fails only this member, with PathTooLong recorded.
                _logger.Info("Failed R2LCreateOperation for {0} because of PathTooLong", apiMember.LocalName);
                _syncErrorController.AddByApiMember(OperationExecutionError.PathTooLong, apiMember);
                return GenerateServiceResultError();
            }
            catch (WebException e)
            {
                // The analyzer maps the web failure to a specific error instead of a fixed code.
                _syncErrorController.AddByApiMember(_webExceptionAnalyzer.ExtractOperationExecutionError(e), apiMember);
                return GenerateServiceResultError();
            }
            catch (System.TimeoutException)
            {
                _logger.Warn("Timeout Exception. Service is not available");
                // A timeout aborts the caller's operation rather than failing just this member.
                throw new ApiException {ApiError = ApiErrorState.ServiceNotAvailable};
            }
            catch (CryptOperationFailedException e)
            {
                _syncErrorController.AddByApiMember(e.Reason, apiMember);
                return GenerateServiceResultError();
            }
            catch (OperationCanceledException)
            {
                // Rethrown ahead of the generic catch so cancellation is never recorded as a
                // download failure.
                throw;
            }
            catch (DownloadFileFailedException e)
            {
                _syncErrorController.AddByApiMember(e.Error, apiMember);
                return GenerateServiceResultError();
            }
            catch (SkipMemberException)
            {
                // Skipped members fail without any recorded error.
                return GenerateServiceResultError();
            }
            catch (UnauthorizedAccessException)
            {
                // Access denied is recorded as a locked file.
                _syncErrorController.AddByApiMember(OperationExecutionError.FileIsLocked, apiMember);
                return GenerateServiceResultError();
            }
            catch (FileChangedLocallyDuringR2LModifyException e)
            {
                _logger.Info("R2LModify during R2LCreate conflict handling aborted because the file changed locally: " + e.Message);
                // SkipSyncPass1 tells the caller to skip the first sync pass; no error is added.
                return new SyncOperationResult
                {
                    OperationExecutionResult = OperationExecutionResult.Failed,
                    SkipSyncPass1 = true
                };
            }
            catch (Exception e)
            {
                // Every exception not caught above lands here as DownloadFileException. Specific
                // catch blocks must stay above this one, or they would never be reached.
                _logger.Warn("HandleDownloadFileException", e);
                _syncErrorController.AddByApiMember(OperationExecutionError.DownloadFileException, apiMember);
                return GenerateServiceResultError();
            }
        }

        /// <summary>
        /// Shared failure result: IsMemberModified and SkipSyncPass1 keep their defaults.
        /// </summary>
        private static SyncOperationResult GenerateServiceResultError()
        {
            return new SyncOperationResult {OperationExecutionResult = OperationExecutionResult.Failed};
        }
    }
}
