/*
 * Lists the status codes passed to the IUpdaterCallback methods: one Success value and ten failure
 * kinds, covering hashes, signatures, configuration, setup and downloads.
 */
namespace Updater.Common.Services
{
    public enum UpdaterStatusCode
    {
        /// <summary>
        /// No explicit values are set, so declaration order fixes the numbers, for example
        /// InvalidHash is 0 and Success is 5. Inserting a member shifts every value after it.
        /// </summary>
        InvalidHash,

        InvalidSignature,

        InvalidUpdateConfig,

        SetupError,

        SetupTimeout,

        Success,

        UpdateConfigDownloadError,

        MaintenanceServiceDownloadError,

        SelfUpdateDownloadError,

        SetupDownloadError,

        MaintenanceServiceUpdateError,
    }
}
