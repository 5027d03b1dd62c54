/*
 * Counts how many restore entries each category of a restore setup contributes, for the item
 * counter to add up. Images, videos and audios count every relative restore path of their
 * File-type items, so one item restored to several places counts several times. Calendars and
 * contacts count items of their own restore type, and plain files count the Files.Items entries
 * that are files. A null list yields zero, and the calendar, contact and file counts also tolerate
 * a null config.
 */
using System.Collections.Generic;
using System.Linq;

namespace App.Core.BackupAndRestore.RestoreSetup;

    public class RestoreFileCounter : IRestoreFileCounter
    {
        public int GetImagesFileCount(RestoreSetupConfig restoreSetupConfig)
        {
            return GetRelativeRestorePathCountForFiles(restoreSetupConfig.Images);
        }

        public int GetVideosFileCount(RestoreSetupConfig restoreSetupConfig)
        {
            return GetRelativeRestorePathCountForFiles(restoreSetupConfig.Videos);
        }

        public int GetAudiosFileCount(RestoreSetupConfig restoreSetupConfig)
        {
            return GetRelativeRestorePathCountForFiles(restoreSetupConfig.Audios);
        }

        private static int GetRelativeRestorePathCountForFiles(IEnumerable<RestoreItem>? restoreItems)
        {
            if (restoreItems is null)
                return 0;
            
            // Example: File-type items with 2 and 3 paths, plus one non-File item, give 5, because
            // non-File items are filtered out before summing.
            return GetRelativeRestorePathCount(restoreItems.Where(x => x.RestoreType == RestoreType.File));
        }

        private static int GetRelativeRestorePathCount(IEnumerable<RestoreItem>? restoreItems)
        {
            if (restoreItems is null)
                return 0;
            
            return restoreItems.Sum(x => x.RelativeRestorePaths.Count);
        }

        public int GetCalendarsFileCount(RestoreSetupConfig restoreSetupConfig)
        {
            if (restoreSetupConfig?.Calendars == null)
                return 0;

            return restoreSetupConfig.Calendars.Count(x => x.RestoreType == RestoreType.Calendars);
        }

        public int GetContactsFileCount(RestoreSetupConfig restoreSetupConfig)
        {
            if (restoreSetupConfig?.Contacts == null)
                return 0;

            return restoreSetupConfig.Contacts.Count(x => x.RestoreType == RestoreType.Contacts);
        }

        public int GetFilesFileCount(RestoreSetupConfig restoreSetupConfig)
        {
            // Null-conditional access lets a null config, a null Files or a null Items each count
            // as zero.
            if (restoreSetupConfig?.Files?.Items == null)
                return 0;

            return restoreSetupConfig.Files.Items.Count(x => x.FileSystemType == FileSystemType.File);
        }
    }
