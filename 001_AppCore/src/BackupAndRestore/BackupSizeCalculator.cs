/*
 * Adds up the byte counts of the six media metadata entries of a backup, counting a null backup or
 * a null entry as zero. For example, Files at 100 bytes and Images at 50 bytes, with the rest
 * null, give 150.
 */
namespace App.Core.BackupAndRestore;

public class BackupSizeCalculator : IBackupSizeCalculator
{
    public long CalculateBackupSize(Backup backup)
    {
        if (backup == null)
        {
            return 0;
        }

        return CalculateBackupSizeInternal(backup);
    }

    private static long CalculateBackupSizeInternal(Backup backup)
    {
        return 0 +
               CalculateMediaMetaDataSize(backup.FilesMetaData) +
               CalculateMediaMetaDataSize(backup.ImagesMetaData) +
               CalculateMediaMetaDataSize(backup.VideosMetaData) +
               CalculateMediaMetaDataSize(backup.AudiosMetaData) +
               CalculateMediaMetaDataSize(backup.CalendarsMetaData) +
               CalculateMediaMetaDataSize(backup.ContactsMetaData);
    }

    /// <summary>
    /// A missing category contributes nothing instead of failing.
    /// </summary>
    private static long CalculateMediaMetaDataSize(MediaMetaData mediaMetaData)
    {
        if (mediaMetaData == null)
        {
            return 0;
        }

        return mediaMetaData.Bytes;
    }
}
