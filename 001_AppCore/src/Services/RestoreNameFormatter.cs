/*
 * Turns a backup into a directory name: its name plus either its finish time or a localized
 * incomplete-backup text.
 */
using System;

using App.Core.BackupAndRestore;

namespace App.Core.Services
{
    public class RestoreNameFormatter: IRestoreNameFormatter
    {
        private readonly IBackupAndRestoreResourcesProvider _backupAndRestoreResourcesProvider;

        public RestoreNameFormatter(IBackupAndRestoreResourcesProvider backupAndRestoreResourcesProvider)
        {
            _backupAndRestoreResourcesProvider = backupAndRestoreResourcesProvider;
        }

        public string GetDirectoryNameLegalFormattedName(Backup backup)
        {
            // DateTime.MinValue means no finish date was set; the time part is written HH-mm, with
            // a hyphen instead of a colon.
            if (backup.FinishDate != DateTime.MinValue)
            {
                return $@"{backup.Name} {backup.FinishDate:dd.MM.yyyy HH-mm}";
            }

            return ReturnIncompleteNameText(backup);
        }

        private string ReturnIncompleteNameText(Backup backup)
        {
            // Name, one space, then the LastBackupIncomplete resource text.
            return backup.Name + " " + _backupAndRestoreResourcesProvider.LastBackupIncomplete;
        }
    }
}
