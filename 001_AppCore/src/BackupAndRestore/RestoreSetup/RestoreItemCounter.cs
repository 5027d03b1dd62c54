/*
 * Totals the entries a restore will handle. For each category whose Do* flag is set, it adds that
 * category's count from the file counter; unselected categories add nothing.
 */
namespace App.Core.BackupAndRestore.RestoreSetup;

    public class RestoreItemCounter(IRestoreFileCounter restoreFileCounter) : IRestoreItemCounter
    {
        private readonly IRestoreFileCounter _restoreFileCounter = restoreFileCounter;

        /// <summary>
        /// Example: with the files flag on and 4 file items, plus the images flag on and one image
        /// with 3 paths, the result is 7. With every flag off, the result is 0.
        /// </summary>
        public int Count(RestoreSetupConfig restoreSetupConfig)
        {
            var count = 0;

            // Plain files are counted from Files.Items, not from SelectedFiles.
            if (restoreSetupConfig.DoFilesRestore)
            {
                count += _restoreFileCounter.GetFilesFileCount(restoreSetupConfig);
            }

            if (restoreSetupConfig.DoAudiosRestore)
            {
                count += _restoreFileCounter.GetAudiosFileCount(restoreSetupConfig);
            }

            if (restoreSetupConfig.DoImageRestore)
            {
                count += _restoreFileCounter.GetImagesFileCount(restoreSetupConfig);
            }

            if (restoreSetupConfig.DoVideosRestore)
            {
                count += _restoreFileCounter.GetVideosFileCount(restoreSetupConfig);
            }

            if (restoreSetupConfig.DoCalendarsRestore)
            {
                count += _restoreFileCounter.GetCalendarsFileCount(restoreSetupConfig);
            }

            if (restoreSetupConfig.DoContactsRestore)
            {
                count += _restoreFileCounter.GetContactsFileCount(restoreSetupConfig);
            }

            return count;
        }
    }
