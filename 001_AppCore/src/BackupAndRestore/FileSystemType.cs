/*
 * Tells apart the two kinds of backup item: a folder or a file.
 */
namespace App.Core.BackupAndRestore
{
    public enum FileSystemType
    {
        Directory,
        File
    }
}
