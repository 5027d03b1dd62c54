/*
 * Turns validation problems found during sync into entries in the sync error controller. One path
 * handles a freshly built snapshot: it reports every entry that carries validation errors and
 * removes it from the list. The other path takes the local members that the snapshot repository
 * lists as failed, keeps only those the sync data store still holds by local id, and revalidates
 * each one. It then reports names that clash only by letter case, along with any errors the
 * validation result asks to show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Adapter;
using Common.Enumerations;
using Common.Extensions;
using Core.DB;
using Core.Models;
using Core.Services;
using Sync.Persistence;
using Sync.SyncEngine;

namespace Sync.Services
{
    public class SyncErrorsHelper : ISyncErrorsHelper
    {
        private readonly IDirectory _directory;
        private readonly IFile _file;
        private readonly ILocalPathService _localPathService;
        private readonly ILocalPathValidator _localPathValidator;
        private readonly ILocalSnapshotRepository _localSnapshotRepository;
        private readonly IR2LConflictUtils _r2LConflictUtils;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncErrorController _syncErrorController;
        private readonly IValidateMemberService _validateMemberService;

        public SyncErrorsHelper(ISyncErrorController syncErrorController,
            ILocalSnapshotRepository localSnapshotRepository,
            ILocalPathService localPathService, IValidateMemberService validateMemberService,
            IFile file, IDirectory directory, ILocalPathValidator localPathValidator,
            IR2LConflictUtils r2LConflictUtils,
            ISyncDataStore syncDataStore)
        {
            _syncErrorController = syncErrorController;
            _localSnapshotRepository = localSnapshotRepository;
            _localPathService = localPathService;
            _validateMemberService = validateMemberService;
            _file = file;
            _directory = directory;
            _localPathValidator = localPathValidator;
            _r2LConflictUtils = r2LConflictUtils;
            _syncDataStore = syncDataStore;
        }

        public void FilterAndReport(List<FileSystemInfoConverterResult> serviceResults)
        {
            // remove error-entries and attach error to user
            foreach (var serviceResult in serviceResults.Where(s => s.ValidationErrors.Any()).ToList())
            {
                // Only the first error of an entry is reported. The ToList copy lets entries be
                // removed from serviceResults while the loop runs.
                var errorOrDefault = WrapToSingleError(serviceResult.ValidationErrors);
                _syncErrorController.AddByLocalPath(errorOrDefault, serviceResult.Result.Path);
                // Removing mutates the caller's list, which is how the snapshot loses these
                // entries.
                serviceResults.Remove(serviceResult);
            }
        }

        public void ReportFailedLocalMembers()
        {
            var localMembersAvailable = _localSnapshotRepository.GetListOfFailedLocalMembers();
            // Failed members that the sync data store does not contain by local id are skipped.
            var localMembersForSync = localMembersAvailable.Where(member => _syncDataStore.ContainsByLocalId(member.Id));

            foreach (var possibleFailedMember in localMembersForSync)
            {
                try
                {
                    ProcessPossibleFailedMember(possibleFailedMember);
                }
                catch (Exception e)
                {
                    // Attaches the member's full description to the exception before rethrowing,
                    // so a handler can tell which member failed; the first failure ends the loop.
                    e.Data["possibleFailedMember"] = possibleFailedMember.ToFullString();
                    throw;
                }
            }
        }

        private static OperationExecutionError WrapToSingleError(List<OperationExecutionError> operationExecutionErrors)
        {
            // Returns the first error, or the enum's default value on an empty list;
            // FilterAndReport only passes lists with at least one error.
            return operationExecutionErrors.FirstOrDefault();
        }

        private void ProcessPossibleFailedMember(Common.DB.Models.LocalMember possibleFailedMember)
        {
            // second validate
            var localPath = _localPathService.GetLocalPath(possibleFailedMember);
            // The case-conflict check and the error-list check are independent, so a single result
            // can trigger both.
            var memberValidationResultProcessed = _validateMemberService.ValidateCanBeSynced(possibleFailedMember, localPath);

            if(memberValidationResultProcessed.IsValid)
            {
                ProcessPossibleWindowsNameConflict(localPath, possibleFailedMember);
            }
            if (memberValidationResultProcessed.ShouldShowInErrorList)
            {
                foreach (var operationExecutionError in memberValidationResultProcessed.ValidationErrors)
                {
                    _syncErrorController.AddByLocalMemberAndLocalPath(operationExecutionError, possibleFailedMember, localPath);
                }
            }
        }

        /// <summary>
        /// Runs only for members that passed validation. A path found ignoring case but not with
        /// its exact case is a team folder conflict or an unresolvable one. A path found with its
        /// exact case is reported only when it is an ignored local element.
        /// </summary>
        private void ProcessPossibleWindowsNameConflict(string localPath,
            Common.DB.Models.LocalMember possibleFailedMember)
        {
            if (!ExistsCaseInsensitive(localPath))
            {
                return;
            }

            // Example: the member maps to "Report.txt" but the disk holds "report.txt". The
            // case-insensitive lookup finds it and the exact-case lookup does not, so it counts as
            // a name conflict.
            if (IsWindowsNameConflict(localPath))
            {
                //occurs at teamfolders as team member
                if (_r2LConflictUtils.IsTeamFolderConflict(possibleFailedMember))
                {
                    // A team folder conflict is recorded by member only, without the path, and
                    // skips the unresolvable report.
                    _syncErrorController.AddByLocalMember(OperationExecutionError.TeamFolderWindowsNameConflict,
                        possibleFailedMember);
                    return;
                }

                _syncErrorController.AddByLocalMemberAndLocalPath(
                    OperationExecutionError.UnresolvableConflict,
                    possibleFailedMember, localPath);
                return;
            }

            if (IsConflictWithIgnoredElement(localPath))
            {
                _syncErrorController.AddByLocalMemberAndLocalPath(OperationExecutionError.WindowsNameConflictWithIgnoredLocalFileSystemEntry,
                    possibleFailedMember, localPath);
            }
        }

        private bool ExistsCaseInsensitive(string localPath)
        {
            //if local path is used in SyncStatus Service, this Exists calls needs to be used to prevent extensive logging
            return _file.Exists(localPath) || _directory.Exists(localPath);
        }

        private bool IsWindowsNameConflict(string localPath)
        {
            // The absence of an exact-case match only means a conflict because
            // ExistsCaseInsensitive has already returned true.
            return !_localPathValidator.ExistsCaseSensitive(localPath);
        }

        private bool IsConflictWithIgnoredElement(string localPath)
        {
            return _r2LConflictUtils.IsIgnoredLocalElement(localPath);
        }
    }
}
