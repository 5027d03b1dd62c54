/*
 * Base for an app service that derives file and folder locations from names and identifiers
 * supplied by subclasses. It combines them with the Program Files installation folder and a local
 * application folder obtained from ISystemPathBuilder, and with the machine-wide common
 * application data folder. Every derived path is recomputed on each read. Abstract members are
 * only read inside getters, never in the constructor, so the subclass's values are ready when
 * used.
 */
using System;
using System.IO;
using Common.Services.AppService;
using Common.Services.SystemPathBuilder;

namespace Common.Services.AppService
{
    public abstract class BaseAppService : IAppService
    {
        private readonly ISystemPathBuilder _systemPathBuilder;
        public abstract string AppName { get; }
        public abstract string AppExeName { get; }
        public abstract string PublisherName { get; }
        public abstract string PublisherSubfolderName { get; }
        public abstract string DefaultSyncFolderPath { get; }
        public abstract string SyncFolderName { get; }
        public abstract string LocalApplicationDataFolderName { get; }
        public abstract string DownloadsFolderName { get; }
        public abstract string UpdateAppName { get; }
        public abstract string GetOfficeCloudStorageServiceUniqueGuid();
        public abstract string ShellExtensionsPipeName { get; }
        public abstract string MutexId { get; }
        public abstract string BackupIdRegistrySubKeyPath { get; }
        public abstract string GetCustomRootFolderRealName();
        public abstract bool IsRootFolderShareable { get; }
        public abstract string GetCloudStorageProviderClsid();
        public abstract string CameraUploadFolderName { get; }
        public abstract string GetCloudStorageProviderTeamFolderRootClsid();
        public abstract string SyncProcessName { get; }
        public abstract string SyncProgramMutexId { get; }
        public abstract string AppUserModelId { get; }
        private const string SyncFolderIconWin10FileName = "SyncFolderIcon10.ico";
        /// <summary>
        /// The icon paths resolve inside the installation folder, so they move with PublisherName
        /// and PublisherSubfolderName.
        /// </summary>
        public string SyncFolderIconWin10Path => Path.Combine(InstallationFolderPath, SyncFolderIconWin10FileName);
        private const string SyncFolderIconWin8FileName = "SyncFolderIcon8.ico";
        public string SyncFolderIconWin8Path => Path.Combine(InstallationFolderPath, SyncFolderIconWin8FileName);
        
        protected BaseAppService(ISystemPathBuilder systemPathBuilder)
        {
            _systemPathBuilder = systemPathBuilder;
        }
        
        public virtual string LocalApplicationDataFolderPath => _systemPathBuilder.GetLocalApplicationFolder(LocalApplicationDataFolderName);
        public virtual string LinkName => AppName + ".lnk";
        /// <summary>
        /// With AppName X, TeamFolderDisplayName is "X Teams" and this gives "X Teams.lnk".
        /// </summary>
        public virtual string TeamFolderLinkName => TeamFolderDisplayName + ".lnk";
        public virtual string TeamFolderDisplayName => AppName + " Teams";
        public virtual string AppIconPath => Path.Combine(InstallationFolderPath, "appicon.ico");
        /// <summary>
        /// Logs and Data both hang off LocalApplicationDataFolderPath, so overriding that property
        /// moves both folders.
        /// </summary>
        public virtual string LocalApplicationDataLogsFolderPath => Path.Combine(LocalApplicationDataFolderPath, "Logs");
        public virtual string LocalApplicationDataRepositoriesFolderPath => Path.Combine(LocalApplicationDataFolderPath, "Data");
        private const string PostUpdateConfigFileName = "postupdateconfig.json";
        public string PostUpdateConfigPath => Path.Combine(ProgramDataAppPath, PostUpdateConfigFileName);
        /// <summary>
        /// Passes a backslash-joined relative path; for example, publisher P and subfolder S give
        /// P\S.
        /// </summary>
        public string InstallationFolderPath => _systemPathBuilder.ProgramFilesInstallationFolderPath(PublisherName + "\\" + PublisherSubfolderName);
        
        protected static string UserProfileFolderPath => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        /// <summary>
        /// A folder named after AppName under common application data. PostUpdateConfigPath lives
        /// here, and ChannelConfigurationFactory builds the same folder for channel.txt.
        /// </summary>
        public string ProgramDataAppPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AppName);
    }
}
