/*
 * Supplies the app's identity to the shared base service: display and executable names, publisher,
 * mutex identifiers, shell CLSIDs, a registry path, a pipe name and folder names. Several of these
 * are derived rather than literal. The publisher subfolder, sync folder and local data folder
 * names all follow AppName, so renaming the app moves all three. DefaultSyncFolderPath in turn
 * combines the user profile folder with SyncFolderName.
 */
using System.IO;
using Common.Services.AppService;
using Common.Services.SystemPathBuilder;

namespace Pririnor.Shared
{
  public class AppService : BaseAppService
  {
    public AppService(ISystemPathBuilder systemPathBuilder)
      : base(systemPathBuilder) { }

    public override string AppName => "PRIRINOR FenbeNix";

    public override string AppExeName => "PRIRINOR FenbeNix.exe";

    public override string PublisherName => "PRIRINOR SE";

    /// <summary>
    /// Follows AppName, as SyncFolderName and LocalApplicationDataFolderName also do.
    /// </summary>
    public override string PublisherSubfolderName => AppName;

    /// <summary>
    /// With the sync folder named after the app, this resolves to the user profile folder plus
    /// "PRIRINOR FenbeNix".
    /// </summary>
    public override string DefaultSyncFolderPath => Path.Combine(UserProfileFolderPath, SyncFolderName);

    public override string UpdateAppName => "PRIRINOR FenbeNix Update.exe";

    public override string GetOfficeCloudStorageServiceUniqueGuid() => "5FEB0524-B19D-4F73-AD5B-97BAAD52516C";

    public override string ShellExtensionsPipeName => "Pririnor";

    /// <summary>
    /// Unlike SyncProgramMutexId, this is recomputed on every read, but both return constant text.
    /// </summary>
    public override string MutexId => "d5137b0356ec27c5db455108c5a9192d";

    public override string SyncProgramMutexId { get; } = "62917290-3091-4AAC-ADB5-5CEECF2BC043";

    public override string BackupIdRegistrySubKeyPath => @"Software\Almelia\FenbeNix";

    /// <summary>
    /// The root folder is always reported under the fixed name "root".
    /// </summary>
    public override string GetCustomRootFolderRealName() => "root";

    public override bool IsRootFolderShareable => true;

    public override string GetCloudStorageProviderClsid() => "{A46F4AA6-E7BC-4C08-BBE0-FE8F0BB93F50}";

    public override string CameraUploadFolderName => "Camera Upload";

    public override string GetCloudStorageProviderTeamFolderRootClsid() => "{655C638C-7CE9-4534-A9EF-DEBBE8D34D68}";

    public override string SyncProcessName => "Pririnor.Sync.exe";

    public override string AppUserModelId => "Pririnor.FenbeNix";

    public override string SyncFolderName => AppName;

    public override string LocalApplicationDataFolderName => AppName;

    /// <summary>
    /// The leading dot makes this a dotted folder name, not a copy of AppName.
    /// </summary>
    public override string DownloadsFolderName => ".cache";
  }
}
