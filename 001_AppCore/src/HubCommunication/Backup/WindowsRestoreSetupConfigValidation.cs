/*
 * Extends the size validation with an emptiness check that runs first, so a request with no
 * selected files returns EmptyRequest without its size being computed.
 */
using System.Linq;
using App.Core.BackupAndRestore.RestoreSetup;
using App.Core.Utils.HardDriveManager;
using Common.Adapter;
using Common.Infrastructure;

namespace App.Core.HubCommunication.Backup
{
    [NoIocRegistrationRequired]
    public class WindowsRestoreSetupConfigValidation : RestoreSetupConfigSizeValidation
    {
        public WindowsRestoreSetupConfigValidation(
            IFileInfoFactory fileInfoFactory,
            IRestoreSizeCalculator restoreSizeCalculator,
            IHardDriveManager hardDriveManager)
            : base(fileInfoFactory, restoreSizeCalculator, hardDriveManager)
        {
        }

        public override RestoreSetupConfigValidationResult Validate(RestoreSetupConfig restoreSetupConfig)
        {
            if (IsRestoreEmpty(restoreSetupConfig))
            {
                return RestoreSetupConfigValidationResult.EmptyRequest;
            }

            // The inherited check is reused unchanged, so the same strict less-than rule on free
            // space applies.
            if (!HasSufficientDiskSpace(restoreSetupConfig))
            {
                return RestoreSetupConfigValidationResult.NotEnoughSpaceError;
            }

            return RestoreSetupConfigValidationResult.Valid;
        }

        private static bool IsRestoreEmpty(RestoreSetupConfig restoreSetupConfig)
        {
            // Any returns false for an empty list, which makes this true; a null list makes Any
            // throw ArgumentNullException.
            return !restoreSetupConfig.SelectedFiles.Any();
        }
    }
}
