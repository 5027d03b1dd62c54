/*
 * Kinds of media that backups list and that restores request one type at a time.
 */
namespace App.Core.BackupAndRestore
{
    public enum MediaType
    {
        Image,
        Video,
        Audio
    }
}
