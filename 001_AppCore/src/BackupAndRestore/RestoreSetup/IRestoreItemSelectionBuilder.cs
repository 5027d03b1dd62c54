/*
 * Builds the list of restore items selected in a setup configuration.
 */
using System.Collections.Generic;

namespace App.Core.BackupAndRestore.RestoreSetup
{
    public interface IRestoreItemSelectionBuilder
    {
        List<RestoreItem> BuildRestoreItemSelection(RestoreSetupConfig restoreSetupConfig);
    }
}
