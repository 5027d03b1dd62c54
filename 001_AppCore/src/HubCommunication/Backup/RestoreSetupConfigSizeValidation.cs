/*
 * Validates a restore setup by disk space alone. It compares the size the calculator reports for
 * the selected data with the free space on the drive that holds the restore path. Validate is
 * virtual and HasSufficientDiskSpace is internal, so the Windows subclass can add checks and reuse
 * this one.
 */
using App.Core.BackupAndRestore.RestoreSetup;
using App.Core.Utils.HardDriveManager;
using Common.Adapter;
using Common.Infrastructure;

namespace App.Core.HubCommunication.Backup
{
    [NoIocRegistrationRequired]
    public class RestoreSetupConfigSizeValidation : IRestoreSetupConfigValidation
    {
        private readonly IFileInfoFactory _fileInfoFactory;
        private readonly IRestoreSizeCalculator _restoreSizeCalculator;
        private readonly IHardDriveManager _hardDriveManager;

        public RestoreSetupConfigSizeValidation(IFileInfoFactory fileInfoFactory, IRestoreSizeCalculator restoreSizeCalculator, IHardDriveManager hardDriveManager)
        {
            _fileInfoFactory = fileInfoFactory;
            _restoreSizeCalculator = restoreSizeCalculator;
            _hardDriveManager = hardDriveManager;
        }

        public virtual RestoreSetupConfigValidationResult Validate(RestoreSetupConfig restoreSetupConfig)
        {
            if (!HasSufficientDiskSpace(restoreSetupConfig))
            {
                return RestoreSetupConfigValidationResult.NotEnoughSpaceError;
            }

            return RestoreSetupConfigValidationResult.Valid;
        }

        internal bool HasSufficientDiskSpace(RestoreSetupConfig restoreSetupConfig)
        {
            var restoreSize = _restoreSizeCalculator.CalculateRestoreSize(restoreSetupConfig);

            // Free space is looked up through a file info built from the restore path, not from
            // the path string itself.
            IFileInfo fileInfo = _fileInfoFactory.NewFileInfo(restoreSetupConfig.RestorePath);
            var freeDiskSpace = _hardDriveManager.GetFreeDiskSpace(fileInfo);

            // The comparison is strict: a 100-byte restore with exactly 100 bytes free fails, so
            // Validate returns NotEnoughSpaceError.
            return restoreSize < freeDiskSpace;
        }
    }
}
