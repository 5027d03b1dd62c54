using App.Core.Services;
using Common.Adapter;
using Common.Adapter.PathTooLongValidator;
using Newtonsoft.Json;

namespace Pririnor.App.Migrations.Classes
{
    public class After_1_0_0_0_Settings : ICommonSettings
    {
        /// <summary>
        /// Private, so Json.NET's default public-member serialization leaves it out of the JSON.
        /// </summary>
        private readonly IFile _file;

        public bool UseManualDriveLetter { get; set; }
        public int CacheFolderMaxSizeInGb { get; set; }
        public bool MadeFirstSteps { get; set; }
        public int Culture { get; set; }
        public bool UseSystemAutostart { get; set; }
        public bool ShowOverlayIcons { get; set; }
        public bool UseAutoUpdates { get; set; }
        public string AssemblyVersion { get; set; }
        public bool SendUserStatistics { get; set; }
        public bool ShowBalloonMessages { get; set; }
        public bool UseNoProxy { get; set; }
        public bool UseAutoProxy { get; set; }
        public bool UseManualProxy { get; set; }
        public bool UseProxyLogin { get; set; }
        public string ProxyServer { get; set; }
        public int ProxyPort { get; set; }
        public string ProxyUsername { get; set; }
        public string ProxyPassword { get; set; }
        public bool UploadSpeedNotLimited { get; set; }
        public bool UploadSpeedLimitedTo { get; set; }
        public int UploadSpeedLimit { get; set; }
        public bool DownloadSpeedNotLimited { get; set; }
        public bool DownloadSpeedLimitedTo { get; set; }
        public int DownloadSpeedLimit { get; set; }
        public bool DidMigrateOldData { get; set; }
        public int StorageType { get; set; }
        public string LastKnownUser { get; set; }
        public bool UseSilentUpdates { get; set; }

        public After_1_0_0_0_Settings()
        {
            CacheFolderMaxSizeInGb = -1;
            UseSystemAutostart = true;
            ShowOverlayIcons = true;
            UseAutoProxy = true;
            ProxyPort = 8080;
            UploadSpeedNotLimited = true;
            UploadSpeedLimit = 50;
            DownloadSpeedNotLimited = true;
            DownloadSpeedLimit = 50;
            UseAutoUpdates = true;
            SendUserStatistics = true;
            ShowBalloonMessages = true;
            UseSilentUpdates = false;

            // Created here rather than injected, because Json.NET builds instances through this
            // parameterless constructor during Load.
            _file = new FileAdapter(new PathTooLongValidator());
        }

        public void Save(After_1_0_0_0_Settings pSettings, string fileName)
        {
            // Writes every public property of pSettings, including AssemblyVersion, as one JSON
            // object.
            _file.WriteAllText(fileName, JsonConvert.SerializeObject(pSettings));
        }

        public After_1_0_0_0_Settings Load(string fileName)
        {
            // Invalid JSON makes Json.NET throw; After_1_0_0_0_SettingsRepository checks that the
            // file exists and catches exceptions around this call.
            return JsonConvert.DeserializeObject<After_1_0_0_0_Settings>(_file.ReadAllText(fileName));
        }
    }
}
