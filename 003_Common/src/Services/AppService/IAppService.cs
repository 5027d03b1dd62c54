/*
 * Supplies app branding and locations: display and executable names, folder names, app data, log,
 * repository and install paths, icon paths, registry, mutex, pipe and process identifiers, and
 * shell integration ids. Every member is read-only, and four are methods rather than properties.
 */
namespace Common.Services.AppService
{
    public interface IAppService
    {
        string AppName { get; }
        string AppExeName { get; }
        string PublisherName { get; }
        string TeamFolderDisplayName { get; }
        string DefaultSyncFolderPath { get; }
        string SyncFolderName { get; }
        string DownloadsFolderName { get; }
        string LocalApplicationDataFolderPath { get; }
        string LocalApplicationDataLogsFolderPath { get; }

        string LocalApplicationDataRepositoriesFolderPath { get; }
        string PostUpdateConfigPath { get; }
        string LinkName { get; }
        string TeamFolderLinkName { get; }
        string AppIconPath { get; }
        string SyncFolderIconWin10Path { get; }
        string SyncFolderIconWin8Path { get; }
        string InstallationFolderPath { get; }
        string UpdateAppName { get; }

        /// <summary>
        /// This is a method, not a property, so the name may be computed on each call.
        /// </summary>
        string GetCustomRootFolderRealName();

        bool IsRootFolderShareable { get; }
        string GetCloudStorageProviderClsid();
        string GetCloudStorageProviderTeamFolderRootClsid();
        string GetOfficeCloudStorageServiceUniqueGuid();
        string ShellExtensionsPipeName { get; }

        string MutexId { get; }

        string BackupIdRegistrySubKeyPath { get; }

        string ProgramDataAppPath { get; }

        string CameraUploadFolderName { get; }

        string SyncProcessName { get; }

        string SyncProgramMutexId { get; }

        string AppUserModelId { get; }
    }
}
