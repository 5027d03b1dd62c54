/*
 * Holds the installed versions, the prenotification display flag and the language that
 * ConfigService validates and reads.
 */
namespace Updater.App.Models
{
    public class AppConfig
    {
        public string Version { get; set; }
        public string UpdaterVersion { get; set; }
        public string MaintenanceServiceVersion { get; set; }
        public bool DisplayUpdatePreNotification { get; set; }
        public string Language { get; set; }
    }
}
