/*
 * Works out the total bytes a restore will write from a setup config. Selected files always count,
 * while images, videos, audios, calendars and contacts count only when their Do* flag is set. For
 * selected files and media, each file item's size is multiplied by its number of restore paths.
 * Calendars and contacts sum item sizes once.
 */
using System.Collections.Generic;
using System.Linq;

namespace App.Core.BackupAndRestore.RestoreSetup;

    public class RestoreSizeCalculator : IRestoreSizeCalculator
    {
        public long CalculateRestoreSize(RestoreSetupConfig restoreSetupConfig)
        {
            // A null config gives 0 rather than throwing.
            return restoreSetupConfig is null ? 0 : CalculateRestoreSizeInternal(restoreSetupConfig);
        }

        private static long CalculateRestoreSizeInternal(RestoreSetupConfig restoreSetupConfig)
        {
            // Selected files are added without checking DoFilesRestore, just as the selection
            // builder adds them unconditionally.
            var restoreSize = CalculateFilesRestoreSize(restoreSetupConfig);

            if (restoreSetupConfig.DoImageRestore)
            {
                restoreSize += CalculateImagesRestoreSize(restoreSetupConfig);
            }

            if (restoreSetupConfig.DoVideosRestore)
            {
                restoreSize += CalculateVideosRestoreSize(restoreSetupConfig);
            }

            if (restoreSetupConfig.DoAudiosRestore)
            {
                restoreSize += CalculateAudiosRestoreSize(restoreSetupConfig);
            }
            
            if (restoreSetupConfig.DoCalendarsRestore)
            {
                restoreSize += CalculateCalendarsRestoreSize(restoreSetupConfig);
            }

            if (restoreSetupConfig.DoContactsRestore)
            {
                restoreSize += CalculateContactsRestoreSize(restoreSetupConfig);
            }

            return restoreSize;
        }

        private static long CalculateFilesRestoreSize(RestoreSetupConfig restoreSetupConfig)
        {
            return CalculateRelativePathRestoreSizeForFiles(restoreSetupConfig.SelectedFiles);
        }

        private static long CalculateImagesRestoreSize(RestoreSetupConfig restoreSetupConfig)
        {
            return CalculateRelativePathRestoreSizeForFiles(restoreSetupConfig.Images);
        }

        private static long CalculateVideosRestoreSize(RestoreSetupConfig restoreSetupConfig)
        {
            return CalculateRelativePathRestoreSizeForFiles(restoreSetupConfig.Videos);
        }

        private static long CalculateAudiosRestoreSize(RestoreSetupConfig restoreSetupConfig)
        {
            return CalculateRelativePathRestoreSizeForFiles(restoreSetupConfig.Audios);
        }

        /// <summary>
        /// Calendars and contacts use the plain per-item size sum instead of the path-multiplied
        /// one.
        /// </summary>
        private static long CalculateCalendarsRestoreSize(RestoreSetupConfig restoreSetupConfig)
        {
            return CalculateRestoreSizeForFiles(restoreSetupConfig.Calendars);
        }

        private static long CalculateContactsRestoreSize(RestoreSetupConfig restoreSetupConfig)
        {
            return CalculateRestoreSizeForFiles(restoreSetupConfig.Contacts);
        }

        private static long CalculateRelativePathRestoreSizeForFiles(IEnumerable<RestoreItem>? restoreItems)
        {
            if (restoreItems is null)
                return 0;
            // Example: a 1,000-byte item of RestoreType File with 3 restore paths adds 3,000, and
            // items of other restore types add nothing.
            return restoreItems.Where(x => x.RestoreType == RestoreType.File)
                .Sum(x => x.SizeInBytes * x.RelativeRestorePaths.Count);
        }

        private static long CalculateRestoreSizeForFiles(IEnumerable<RestoreItem>? restoreItems)
        {
            if (restoreItems is null)
                return 0;
            // Filters on FileSystemType rather than RestoreType and counts each item once; for
            // example, file items of 200 and 300 bytes give 500.
            return restoreItems.Where(x => x.FileSystemType == FileSystemType.File)
                .Sum(x => x.SizeInBytes);
        }
    }
