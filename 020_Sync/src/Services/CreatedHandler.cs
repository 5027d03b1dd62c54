/*
 * Handles creation in both directions. CreateOnFilesystem delegates remote-to-local creation to
 * the create-locally service and refreshes overlay icons of the containing folder when the member
 * was modified. L2RCreateOperation uploads a local member through the L2R create service and sorts
 * failures. HTTP 409 conflicts are resolved by renaming or by replacing the local id where
 * possible, or else recorded. Other web and IO errors become sync errors. Insufficient storage,
 * timeouts and cancellation leave the method as exceptions.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Common.Enumerations;
using Common.Logging;
using Core.API;
using Core.Services;
using Sync.Synchronization;
using Sync.Synchronization.SyncEngine;
using Sync.SyncEngine;
using Common.DB.Models;

namespace Sync.Services
{
    public class CreatedHandler : ICreatedHandler
    {
        private readonly IConflictSolver _conflictSolver;
        private readonly ICreateLocallyService _createLocallyService;
        private readonly IL2RConflictAnalyzer _l2RConflictAnalyzer;
        private readonly IL2RCreateService _l2RCreateService;
        private readonly ILogger _logger;
        private readonly IShellItemService _shellItemService;
        private readonly ISyncErrorController _syncErrorController;
        private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;

        public CreatedHandler(ILogger logger, IL2RCreateService l2RCreateService, ICreateLocallyService createLocallyService,
            IShellItemService shellItemService,
            IL2RConflictAnalyzer l2RConflictAnalyzer, IConflictSolver conflictSolver, ISyncErrorController syncErrorController,
            IWebExceptionAnalyzer webExceptionAnalyzer)
        {
            _logger = logger;
            _l2RCreateService = l2RCreateService;
            _createLocallyService = createLocallyService;
            _shellItemService = shellItemService;
            _l2RConflictAnalyzer = l2RConflictAnalyzer;
            _conflictSolver = conflictSolver;
            _syncErrorController = syncErrorController;
            _webExceptionAnalyzer = webExceptionAnalyzer;
        }

        public async Task<SyncOperationResult> CreateOnFilesystem(ApiMember apiMember, 
            LocalMember parentLocalMember,
            CancellationToken ct)
        {
            // A null parent is only logged; the create call still runs with it.
            if (parentLocalMember == null)
            {
                _logger.Error("CreatedHandler: parentLocalMember is null in R2LCreateOperation for ApiMember {0}",
                    apiMember);
            }

            var result = await _createLocallyService.Create(apiMember, parentLocalMember, ct);

            if (result.IsMemberModified)
            {
                // GetDirectoryName drops the last path segment to get the folder whose icons
                // change.
                var localFolderPath = GetDirectoryName(apiMember.LocalPath);
                _shellItemService.RefreshDirectoryOverlayIcons(localFolderPath);
            }

            return result;
        }

        public async Task<SyncOperationResult> L2RCreateOperation(LocalMember parentLocalMember, LocalMember localMember,
            CancellationToken cancellationToken, string localMemberPath)
        {
            try
            {
                var apiMember = await _l2RCreateService.Create(parentLocalMember, localMember, cancellationToken, localMemberPath);
                // IsMemberModified mirrors whether a folder was created, as on the remote-to-local
                // path.
                return new SyncOperationResult
                {
                    ApiMember = apiMember,
                    IsMemberModified = localMember.IsFolder,
                    OperationExecutionResult = OperationExecutionResult.Succeeded
                };
            }
            catch (InsufficientStorageException)
            {
                _logger.Error($"L2RCreate failed for {localMember.Name}, due to insufficient storage.");
                // The daily-transfer error is recorded before rethrowing, so it is kept even
                // though the caller handles the exception.
                _syncErrorController.AddByLocalMember(OperationExecutionError.DAILY_TRANSFER_SPACE_EXCEEDED, localMember);
                throw;
            }
            catch (WebException e)
                when ((_webExceptionAnalyzer.IsConflict409(e) &&
                       _l2RConflictAnalyzer.HasMemberNameConflictsWithUncheckedMember(localMember)) ||
                      _l2RConflictAnalyzer.CryptNameConflict(localMember))
            {
                // Exception filters are tried top to bottom and the first match wins. Because of
                // the || grouping, this one also catches non-409 web errors whenever the encrypted
                // name conflicts.
                _logger.Warn("L2RCreate failed due to a conflict with an unchecked member or encrypted name.");
                // On a conflict with an unchecked member or an encrypted name, the local member is
                // renamed to a conflict name. The result is Failed even if the rename succeeds.
                TrySolveConflict(_conflictSolver.RenameToConflict, localMember);
                return GenerateServiceResultError();
            }
            catch (WebException e) when (_webExceptionAnalyzer.IsConflict409(e) &&
                                         _l2RConflictAnalyzer.HasMemberSiblingWithSameName(localMember))
            {
                _logger.Warn(
                    $"L2RCreate failed due to a conflict with a duplicated member Name: " +
                    $"LocalMember Name: {localMember.Name}, LocalMember Id:{localMember.Id}");
                // On a 409 with a sibling of the same name, the conflict solver replaces the id on
                // the conflicting local member.
                TrySolveConflict(_conflictSolver.ReplaceLuidOnConflictingLocalMember, localMember);
                return GenerateServiceResultError();
            }
            catch (WebException e) when (_webExceptionAnalyzer.IsConflict409(e) &&
                                         _l2RConflictAnalyzer.HasMemberNameConflictWithMultifolder(localMember))
            {
                _logger.Warn(
                    $"L2RCreate failed due to a naming conflict with a Multifolder: " +
                    $"LocalMember Name: {localMember.Name}, LocalMember Id:{localMember.Id}");
                // A clash with a multifolder is not resolved automatically; it is recorded against
                // the member and its path.
                _syncErrorController.AddByLocalMemberAndLocalPath(OperationExecutionError.MemberNameConflictWithMultifolderError, localMember, localMemberPath);
                return GenerateServiceResultError();
            }
            catch (WebException e)
            {
                // Fallback for every other web error, including 409s that no filter above matched.
                _syncErrorController.AddByLocalMemberAndLocalPath(
                    _webExceptionAnalyzer.ExtractOperationExecutionError(e),
                    localMember,
                    localMemberPath);
                _logger.Error($"L2RCreate failed for {localMember.Name}", e);
                return GenerateServiceResultError();
            }
            catch (System.TimeoutException)
            {
                _logger.Error($"Timeout Exception. Service is not available");
                // Same timeout handling as on the remote-to-local path: the whole operation stops.
                throw new ApiException {ApiError = ApiErrorState.ServiceNotAvailable};
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (System.IO.DirectoryNotFoundException e)
            {
                _logger.Error($"L2RCreate failed for {localMember.Name}", e);
                // L2RCreateService throws this when the folder vanished before upload. It is
                // recorded by path as Unknown.
                _syncErrorController.AddByLocalPath(OperationExecutionError.Unknown, localMemberPath);
                return GenerateServiceResultError();
            }
            catch (System.IO.FileNotFoundException e)
            {
                _logger.Error($"L2RCreate failed for {localMember.Name}", e);
                // Thrown when the file was deleted, moved or renamed before upload. It is also
                // recorded by path as Unknown.
                _syncErrorController.AddByLocalPath(OperationExecutionError.Unknown, localMemberPath);
                return GenerateServiceResultError();
            }
            catch (Exception e)
            {
                _logger.Error($"L2RCreate failed for {localMember.Name}", e);
                // Any other failure is recorded by path as Conflict.
                _syncErrorController.AddByLocalPath(OperationExecutionError.Conflict, localMemberPath);
                return GenerateServiceResultError();
            }
        }

        /// <summary>
        /// Runs one resolution strategy and catches only ConflictSolvingException, recording
        /// UnresolvableConflict. Any other exception escapes the calling catch block and leaves
        /// L2RCreateOperation.
        /// </summary>
        private void TrySolveConflict(Action<LocalMember> solvingStrategy, LocalMember localMember)
        {
            try
            {
                solvingStrategy.Invoke(localMember);
            }
            catch (ConflictSolvingException e)
            {
                _logger.Error($"Failed to resolve conflict on {localMember.Name}: ", e);
                _syncErrorController.AddByLocalMember(OperationExecutionError.UnresolvableConflict,
                    localMember);
                return;
            }
        }

        private static string GetDirectoryName(string path)
        {
            // With '\' as separator, "dir\file.txt" gives "dir". A path with no separator gives an
            // empty string.
            var separatorIndex = path.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            return (separatorIndex >= 0 ? path.Substring(0, separatorIndex) : string.Empty);
        }

        private static SyncOperationResult GenerateServiceResultError()
        {
            return new SyncOperationResult {OperationExecutionResult = OperationExecutionResult.Failed};
        }
    }
}
