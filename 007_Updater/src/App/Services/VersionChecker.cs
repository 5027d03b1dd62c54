/*
 * Compares version strings with System.Version to decide whether a newer application, updater or
 * maintenance service version exists, and whether the operating system meets a minimum. Each
 * string is parsed on every call, so a malformed value throws instead of returning false.
 */
using System;
using Updater.App.Models;
using Updater.Common.Models;

namespace Updater.App.Services
{
    public class VersionChecker : IVersionChecker
    {
        public bool NewVersionAvailable(AppConfig appConfig, UpdateConfigPayload updateConfigPayload)
        {
            // Version compares the parts numerically, so "1.2.10" is newer than "1.2.9". A version
            // with fewer parts counts as lower, so "1.2" is less than "1.2.0".
            var currentVersion = new Version(appConfig.Version);
            var newVersion = new Version(updateConfigPayload.Version);

            // Equal versions give CompareTo 0, which is not below 0, so an identical version
            // reports no update.
            return currentVersion.CompareTo(newVersion) < 0;
        }

        public bool NewUpdaterVersionAvailable(AppConfig appConfig, UpdaterUpdateConfigPayload updaterUpdateConfigPayload)
        {
            var currentVersion = new Version(appConfig.UpdaterVersion);
            var newVersion = new Version(updaterUpdateConfigPayload.Version);

            return currentVersion.CompareTo(newVersion) < 0;
        }

        public bool SystemVersionCheck(SystemConfig systemConfig, bool minSystemVersionRequired, string minSystemVersion)
        {
            // When no minimum is required, neither string is parsed, and a missing or malformed
            // system version does not matter.
            if (!minSystemVersionRequired) return true;

            var currentVersion = new Version(systemConfig.SystemVersion);
            var requiredVersion = new Version(minSystemVersion);

            // Uses >= so that running exactly the minimum version passes. For example, 6.1.7601.1
            // meets a minimum of 6.1.7601.0.
            return currentVersion.CompareTo(requiredVersion) >= 0;
        }

        public bool NewMaintenanceServiceVersionAvailable(AppConfig appConfig, UpdateServiceUpdateConfigPayload updateServiceUpdateConfigPayload)
        {
            // Same rule as NewVersionAvailable, applied to the installed maintenance service
            // version from the app config.
            var currentVersion = new Version(appConfig.MaintenanceServiceVersion);
            var newVersion = new Version(updateServiceUpdateConfigPayload.Version);

            return currentVersion.CompareTo(newVersion) < 0;
        }
    }
}
