/*
 * Picks the restore strategy for an item from the IoC container. Calendars and contacts are chosen
 * by restore type first; otherwise directories get RestoreDirectory and any other file system type
 * gets RestoreFile.
 */
using Common.IoC;

namespace App.Core.BackupAndRestore
{
    public class RestoreStrategyFactory : IRestoreStrategyFactory
    {
        public IRestoreStrategy GetRestoreStrategy(RestoreItem restoreItem)
        {
            if (restoreItem.RestoreType == RestoreType.Calendars)
            {
                return IoCContainer.Resolve<RestoreCalendars>();
            }

            if (restoreItem.RestoreType == RestoreType.Contacts)
            {
                return IoCContainer.Resolve<RestoreContacts>();
            }

            return restoreItem.FileSystemType == FileSystemType.Directory
                ? IoCContainer.Resolve<RestoreDirectory>()
                : (IRestoreStrategy)IoCContainer.Resolve<RestoreFile>();
        }
    }
}
