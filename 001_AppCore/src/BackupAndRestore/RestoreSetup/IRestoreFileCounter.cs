/*
 * Counts files per restore category from one restore setup configuration. There is one method each
 * for images, videos, audio, calendars, contacts and plain files, and each returns an int.
 */
namespace App.Core.BackupAndRestore.RestoreSetup
{
    public interface IRestoreFileCounter
    {
        int GetImagesFileCount(RestoreSetupConfig restoreSetupConfig);

        int GetVideosFileCount(RestoreSetupConfig restoreSetupConfig);

        int GetAudiosFileCount(RestoreSetupConfig restoreSetupConfig);

        int GetCalendarsFileCount(RestoreSetupConfig restoreSetupConfig);

        int GetContactsFileCount(RestoreSetupConfig restoreSetupConfig);

        int GetFilesFileCount(RestoreSetupConfig restoreSetupConfig);
    }
}
