/*
 * Kinds of restore item: a single file, a folder, calendars or contacts.
 */
namespace App.Core.BackupAndRestore
{
    public enum RestoreType
    {
        File,
        Folder,
        Calendars,
        Contacts,
    }
}
