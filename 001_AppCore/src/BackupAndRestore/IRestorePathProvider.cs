/*
 * Computes where restored contacts, calendars and files are placed, each under a base restore path
 * supplied by the caller. Files instead take their own path relative to that base.
 */
using App.Core.BackupAndRestore.Calendars.Common;
using App.Core.BackupAndRestore.Contacts.Common;

namespace App.Core.BackupAndRestore
{
    public interface IRestorePathProvider
    {
        string GetContactRestorePath(CommonContact commonContact, string baseRestorePath);
        string GetCalendarRestorePath(CommonCalendar commonCalendar, string baseRestorePath);
        string GetFileRestorePath(string relativeRestorePath, string baseRestorePath);
    }
}
