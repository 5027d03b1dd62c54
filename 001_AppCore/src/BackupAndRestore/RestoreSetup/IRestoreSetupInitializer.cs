/*
 * Builds the restore setup configuration for a backup and a chosen restore path. The cancellation
 * token defaults to CancellationToken.None.
 */
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore.RestoreSetup
{
    public interface IRestoreSetupInitializer
    {
        Task<RestoreSetupConfig> InitializeRestoreSetupConfig(Backup backup, string selectedRestorePath, CancellationToken ct = default);
    }
}
