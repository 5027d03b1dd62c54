/*
 * Maps a RestoreSetupConfig to one of the three results below.
 */
using App.Core.BackupAndRestore.RestoreSetup;

namespace App.Core.HubCommunication.Backup
{
    public interface IRestoreSetupConfigValidation
    {
        RestoreSetupConfigValidationResult Validate(RestoreSetupConfig restoreSetupConfig);
    }

    /// <summary>
    /// Valid is the first member, so it is also the value of
    /// default(RestoreSetupConfigValidationResult).
    /// </summary>
    public enum RestoreSetupConfigValidationResult
    {
        Valid,
        EmptyRequest,
        NotEnoughSpaceError,
    }
}
