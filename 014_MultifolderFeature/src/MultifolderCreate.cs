/*
 * Drives adding a folder as a multifolder, either as a new remote member (ByAdd) or by merging
 * with a same-named remote member that already exists (ByMerge). PrepareAdd gathers the wizard
 * data. Both add paths validate the folder first, then work remotely through IMultifolderRemotely
 * and locally through IMultifolderLocally. The session's IsInitializing flag is read at each step
 * and switches both the validation rules and how much local setup is done.
 */
using System.Threading.Tasks;
using App.Core;
using Common.DB.Models;
using Core.MultifolderInterfaces;
using MultifolderFeature.Validation;

namespace MultifolderFeature
{
    public class MultifolderCreate : IMultifolderCreate
    {
        private readonly IMultifolderRemotely _multifolderRemotely;
        private readonly IMultifolderLocally _multifolderLocally;
        private readonly IMultifolderValidator _multifolderValidator;
        private readonly ISessionInitializationFlowState _sessionInitializationFlowState;

        public MultifolderCreate(
            IMultifolderRemotely multifolderRemotely,
            IMultifolderLocally multifolderLocally,
            IMultifolderValidator multifolderValidator,
            ISessionInitializationFlowState sessionInitializationFlowState)
        {
            _multifolderRemotely = multifolderRemotely;
            _multifolderLocally = multifolderLocally;
            _multifolderValidator = multifolderValidator;
            _sessionInitializationFlowState = sessionInitializationFlowState;
        }

        /// <summary>
        /// Describes the pending add for the wizard, where a conflict with an existing remote
        /// member marks it as a merge. The conflict check calls FindConflict, which throws
        /// MultifolderAddFailure if the remote root cannot be read.
        /// </summary>
        public async Task<MultifolderAddWizardData> PrepareAdd(string folderPath)
        {
            var conflictResult = await _multifolderRemotely.CheckForConflictWithApiMember(folderPath);
            var apiPath = _multifolderRemotely.ToApiPath(folderPath);

            return new MultifolderAddWizardData
            {
                LocalPath = folderPath,
                RemotePath = apiPath,
                IsMerge = conflictResult.IsConflict,
                IsOnboarding = _sessionInitializationFlowState.IsInitializing
            };
        }

        /// <summary>
        /// Creates a new remote member and sets it up locally only when creation reports Success.
        /// InsufficientStorage or Failure is returned unchanged, with nothing set up locally.
        /// </summary>
        public async Task<MultifolderAddResult> ByAdd(string folderPath)
        {
            var validationResult = Validate(folderPath);

            // A failed validation returns before any remote or local change is made.
            if (!validationResult)
            {
                return MapValidationErrorToMultifolderAddResult(validationResult.Error);
            }

            var remoteRootCreationResult = await _multifolderRemotely.CreateApiMember(folderPath);

            if (remoteRootCreationResult.Result == MultifolderAddResult.Success)
            {
                Initialize(folderPath, remoteRootCreationResult.ApiMember);
            }

            return remoteRootCreationResult.Result;
        }

        public async Task<MultifolderAddResult> ByMerge(string folderPath)
        {
            var validationResult = Validate(folderPath);

            if (!validationResult)
            {
                return MapValidationErrorToMultifolderAddResult(validationResult.Error);
            }

            // The conflict is looked up again here rather than taken from PrepareAdd, so it
            // reflects the remote state at merge time.
            var conflictResult = await _multifolderRemotely.CheckForConflictWithApiMember(folderPath);

            // The safety copy runs before Initialize, so unsynced content in the old local folder
            // is moved or copied aside before the new folder is registered. CreateSafetyCopy does
            // nothing for an empty path.
            _multifolderLocally.CreateSafetyCopy(conflictResult.ConflictingLocalPath);
            Initialize(folderPath, conflictResult.ApiMember);

            // Initialization has already happened, so a SuccessWithNeededCleanup result still leaves
            // the new folder registered.
            return _multifolderLocally.TrySolveConflict(conflictResult)
                ? MultifolderAddResult.Success
                : MultifolderAddResult.SuccessWithNeededCleanup;
        }

        /// <summary>
        /// Validation errors without a specific result fall through to Failure.
        /// </summary>
        private static MultifolderAddResult MapValidationErrorToMultifolderAddResult(
            MultifolderValidationError validationError)
        {
            return validationError switch
            {
                MultifolderValidationError.FolderNotWritable => MultifolderAddResult.FolderNotWritable,
                MultifolderValidationError.FolderOnFat32Drive => MultifolderAddResult.FolderOnFat32Drive,
                MultifolderValidationError.FolderNotOnLocalDrive => MultifolderAddResult.FolderNotOnLocalDrive,
                MultifolderValidationError.CryptConflict => MultifolderAddResult.CryptConflict,
                MultifolderValidationError.FolderRelatedToMultifolder => MultifolderAddResult
                    .FolderRelatedToMultifolder,
                MultifolderValidationError.ExistingName => MultifolderAddResult.ExistingName,
                MultifolderValidationError.ExistingFile => MultifolderAddResult.ExistingFile,
                _ => MultifolderAddResult.Failure
            };
        }

        /// <summary>
        /// Onboarding has its own validation rules, chosen by IsInitializing.
        /// </summary>
        private MultifolderValidationResult Validate(string path)
        {
            if (_sessionInitializationFlowState.IsInitializing)
            {
                return _multifolderValidator.CanCreateInOnboardingValidation(path);
            }

            return _multifolderValidator.CanCreateValidation(path);
        }

        /// <summary>
        /// During onboarding only the database entry and folder lock are created. Outside it,
        /// MultifolderLocally.Initialize also registers the folder with the sync side.
        /// </summary>
        private void Initialize(string folderPath, ApiMember apiMember)
        {
            if (_sessionInitializationFlowState.IsInitializing)
            {
                _multifolderLocally.CreateDatabaseEntry(folderPath, apiMember);
                return;
            }

            _multifolderLocally.Initialize(folderPath, apiMember);
        }
    }
}
