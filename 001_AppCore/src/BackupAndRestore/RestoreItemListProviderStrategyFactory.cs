/*
 * Chooses the media item list provider from the backup's OsFamily, resolving it from the IoC
 * container on each call.
 */
using System;
using Common.IoC;

namespace App.Core.BackupAndRestore
{
    public class RestoreItemListProviderStrategyFactory : IRestoreItemListProviderStrategyFactory
    {
        public IRestoreItemListProviderStrategy GetRestoreItemListProviderStrategy(Backup backup)
        {
            // Matching is exact and case-sensitive; any other value, including null, raises
            // ArgumentException.
            switch (backup.OsFamily)
            {
                case "android":
                    return IoCContainer.Resolve<AndroidRestoreItemListProvider>();
                case "ios":
                    return IoCContainer.Resolve<IosRestoreItemListProvider>();
                default:
                    throw new ArgumentException($"OsFamily {backup.OsFamily} is not supported for image restore");
            }
        }
    }
}
