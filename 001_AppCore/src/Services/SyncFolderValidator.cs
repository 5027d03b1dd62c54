/*
 * Decides whether a folder can serve as the sync folder by running a fixed chain of checks on a
 * shared result. Each check may only set the result's state, and the chain stops at the first one
 * that leaves anything other than Ok. The checks cover an already-used folder, drive type, NTFS
 * format and free space, write access, path length, overlap with multifolder paths and a file at
 * the same path. A warning from the drive-type check is carried past the later checks and restored
 * at the end when all of them pass.
 */
using System;
using System.Linq;
using App.Core.Utils.HardDriveManager;
using Common;
using Common.Adapter;
using Common.Converters;
using Common.Enumerations;
using Common.Logging;
using Common.Services.AppService;
using Common.UserManagement;
using Core.MultifolderInterfaces;
using Core.Services;
using IFileSystemInfo = Common.Adapter.IFileSystemInfo;
using Path = System.IO.Path;

namespace App.Core.Services
{
    public class SyncFolderValidator : ISyncFolderValidator
    {
        private readonly IPath _pathAdapter;
        private readonly IHardDriveManager _hardDriveManager;
        private readonly IDirectoryInfoFactory _directoryInfoFactory;
        private readonly IDriveInfoFactory _driveInfoFactory;
        private readonly ISafeIoService _safeIoService;
        private readonly IAppService _appService;
        private readonly ILogger _logger;
        private readonly IUserCache _userCache;
        private readonly IByteConverter _byteConverter;
        private readonly IPathComparisonService _pathComparisonService;
        private readonly IMultifolderFeatureContext _multifolderFeatureContext;

        public SyncFolderValidator(IPath pathAdapter, IHardDriveManager hardDriveManager,
            IDirectoryInfoFactory directoryInfoFactory, IDriveInfoFactory driveInfoFactory, ISafeIoService safeIoService, IAppService appService,
            ILogger logger, IUserCache userCache, IByteConverter byteConverter, IPathComparisonService pathComparisonService, IMultifolderFeatureContext multifolderFeatureContext)
        {
            _pathAdapter = pathAdapter;
            _hardDriveManager = hardDriveManager;
            _directoryInfoFactory = directoryInfoFactory;
            _driveInfoFactory = driveInfoFactory;
            _safeIoService = safeIoService;
            _appService = appService;
            _logger = logger;
            _userCache = userCache;
            _byteConverter = byteConverter;
            _multifolderFeatureContext = multifolderFeatureContext;
            _pathComparisonService = pathComparisonService;
        }

        /// <summary>
        /// The result starts as Ok, and each private check takes it by ref and either leaves it
        /// alone or sets a failing state.
        /// </summary>
        public SyncFolderValidateResult ValidateSyncFolder
            (string targetFolder, string oldFolderPath, long requiredSizeForRemoteContent)
        {
            var result = new SyncFolderValidateResult {State = SyncFolderValidateState.Ok};

            ValidateIsFreeFolder(ref result, targetFolder, oldFolderPath);
            if (result.State != SyncFolderValidateState.Ok)
            {
                return result;
            }

            ValidateIsLocalDrive(ref result, targetFolder);
            // The warning is remembered here because every later check stops on anything other
            // than Ok.
            var hasLocalDriveWarning = result.State == SyncFolderValidateState.ValidatedButWarning;
            // Only ValidatedButWarning continues past this point; NoFixedDrive returns here.
            if (!hasLocalDriveWarning && result.State != SyncFolderValidateState.Ok)
            {
                return result;
            }

            // ValidatedButWarning is reset to Ok first, so this and the later checks can
            // use a plain equality test.
            result.State = SyncFolderValidateState.Ok;
            ValidateIsEnoughSpaceFreeOnNtfsDisk(ref result, targetFolder, requiredSizeForRemoteContent);
            if (result.State != SyncFolderValidateState.Ok)
            {
                return result;
            }

            ValidateIsWritingPermitted(ref result, targetFolder);
            if (result.State != SyncFolderValidateState.Ok)
            {
                return result;
            }

            ValidateIsPathNameShortEnough(ref result, targetFolder);
            if (result.State != SyncFolderValidateState.Ok)
            {
                return result;
            }

            ValidateFolderIsNotWithinMultifolder(ref result, targetFolder);
            if (result.State != SyncFolderValidateState.Ok)
            {
                return result;
            }

            IsNotBlockedByFile(ref result, targetFolder);
            if (result.State != SyncFolderValidateState.Ok)
            {
                return result;
            }

            // Restoring the warning only after every check passed means a later failure replaces
            // it. For example, a USB probe error followed by a non-NTFS drive returns NoNtfs.
            if (hasLocalDriveWarning)
            {
                result.State = SyncFolderValidateState.ValidatedButWarning;
            }

            return result;
        }

        private void IsNotBlockedByFile(ref SyncFolderValidateResult result, string targetFolder)
        {
            // A file, not a folder, at the target path blocks creating the sync folder there.
            if (!_safeIoService.FileExists(targetFolder))
            {
                return;
            }

            result.State = SyncFolderValidateState.SyncfolderBlockedByExistingFile;
        }

        private void ValidateIsFreeFolder(ref SyncFolderValidateResult result, string targetFolder, string oldFolderPath)
        {
            // A target that does not exist yet is free, and the remaining checks run against the
            // path alone.
            if (!_safeIoService.DirectoryExists(targetFolder))
            {
                return;
            }
            if (!TargetFolderIsAlreadyInUse(targetFolder, oldFolderPath))
            {
                return;
            }

            result.State = SyncFolderValidateState.SyncFolderAlreadyInUse;
        }

        private bool TargetFolderIsAlreadyInUse(string targetFolder, string oldFolderPath)
        {
            // An empty folder is always free; a non-empty one is in use unless it is the current
            // user's own.
            return TargetFolderIsNotEmpty(targetFolder) && !TargetFolderBelongsToCurrentUser(targetFolder, oldFolderPath);
        }

        private bool TargetFolderIsNotEmpty(string targetFolder)
        {
            return _safeIoService.GetFileSystemInfoOfDir(targetFolder).Any();
        }

        private bool TargetFolderBelongsToCurrentUser(string targetFolder, string oldFolderPath)
        {
            try
            {
                var inMemoryUser = _userCache.GetCurrentUser();
                _logger.Info("BaseSyncFolderService: IsSyncFolderInUse - Target: {0} OldFolderPath: {1} IsReinstall: {2}",
                    targetFolder, oldFolderPath, inMemoryUser.IsReinstall);

                // With encryption enabled, a non-empty folder is never treated as the user's own,
                // even on a reinstall.
                if (inMemoryUser.HasCryptEnabled)
                {
                    return false;
                }

                // Any exception in this check, such as one from reading the user, falls through to
                // false, which makes a non-empty target count as in use.
                if (OldFolderWasSelectedOnReinstall(targetFolder, oldFolderPath))
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        private bool OldFolderWasSelectedOnReinstall(string targetFolder, string oldFolderPath)
        {
            // Both conditions must hold: the user is reinstalling and picked exactly the old path,
            // compared with ordinal string equality.
            return _userCache.GetCurrentUser().IsReinstall && targetFolder == oldFolderPath;
        }


        /// <summary>
        /// A failed USB probe ends the check with only a warning, skipping the network and
        /// fixed-drive test. Network, removable or USB targets give NoFixedDrive, which
        /// stops validation.
        /// </summary>
        private void ValidateIsLocalDrive(ref SyncFolderValidateResult result,
            string targetFolder)
        {
            // The network and fixed-drive results are read before the USB probe, which alone is
            // guarded against exceptions.
            var isInNetwork = _pathAdapter.IsInNetwork(targetFolder);
            var isFixedDrive = _hardDriveManager.IsFixedDrive(targetFolder);
            bool isUsbHardDrive;
            try
            {
                isUsbHardDrive = _hardDriveManager.IsUsbHarddrive(targetFolder);
            }
            catch (Exception e)
            {
                _logger.Error($"Failed to check if {targetFolder} is a USB hard drive", e);
                result.State = SyncFolderValidateState.ValidatedButWarning;
                return;
            }

            // Example: a network path gives NoFixedDrive even on a fixed disk, and so does a
            // fixed-drive USB disk, because any one condition is enough.
            if ((isInNetwork || !isFixedDrive) || isUsbHardDrive)
            {
                _logger.Warn($"New sync folder {targetFolder} is no fixed drive. {nameof(isInNetwork)}: {isInNetwork}" +
                             $"; {nameof(isFixedDrive)}: {isFixedDrive}; {nameof(isUsbHardDrive)}: {isUsbHardDrive}");
                result.State = SyncFolderValidateState.NoFixedDrive;
            }
        }

        private void ValidateIsEnoughSpaceFreeOnNtfsDisk(ref SyncFolderValidateResult result,
            string targetFolder, long requiredSizeForRemoteContent)
        {
            // The drive is found from the root of the target path, so a target folder that does
            // not exist yet can still be checked.
            var directoryInfo = _directoryInfoFactory.NewDirectoryInfo(targetFolder).Root;
            var driveInfo = _driveInfoFactory.NewDriveInfo(directoryInfo.Name);

            // Anything but NTFS is rejected before free space is checked, so a non-NTFS drive
            // never reports NotEnoughSpace.
            if (driveInfo.DriveFormat != "NTFS")
            {
                result.State = SyncFolderValidateState.NoNtfs;
                return;
            }

            // Example: 5 GB available and 8 GB required sets NotEnoughSpace and formats the 8 GB
            // for display; equal values pass.
            if (driveInfo.AvailableFreeSpace < requiredSizeForRemoteContent)
            {
                result.State = SyncFolderValidateState.NotEnoughSpace;
                result.RequiredDiskSpace = _byteConverter.GetFormattedStringFromBytes(requiredSizeForRemoteContent);
            }
        }

        private void ValidateIsWritingPermitted
            (ref SyncFolderValidateResult result, string targetFolder)
        {
            if (_safeIoService.IsFolderWritable(targetFolder))
            {
                return;
            }

            result.State = SyncFolderValidateState.FolderNotWritable;
        }

        private void ValidateIsPathNameShortEnough
            (ref SyncFolderValidateResult result, string targetFolder)
        {
            // A 36-character GUID string inside the downloads folder name stands in for a file
            // name, so the test covers a path deeper than the target alone.
            var randomGuid = Guid.NewGuid();
            var syncfolderFilePath = Path.Combine(Path.Combine(targetFolder, _appService.DownloadsFolderName),
                randomGuid.ToString());

            if (!_safeIoService.IsPathTooLong(syncfolderFilePath))
            {
                return;
            }

            result.State = SyncFolderValidateState.PathNameNotShortEnough;
        }

        private void ValidateFolderIsNotWithinMultifolder(ref SyncFolderValidateResult result, string targetFolder)
        {
            // The target fails when any multifolder path and the target match the sub-path test;
            // with no multifolder paths, Any is false and the check passes.
            if (!_multifolderFeatureContext.GetMultifolderPaths().Any(multifolderPath => _pathComparisonService.IsSubPath(multifolderPath, targetFolder)))
            {
                return;
            }
            
            result.State = SyncFolderValidateState.TargetFolderWithinMultifolder;
        }
    }
}
