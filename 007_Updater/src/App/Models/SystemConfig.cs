/*
 * Holds the system version that ConfigService passes to the minimum-version check.
 */
namespace Updater.App.Models
{
    public class SystemConfig
    {
        public string SystemVersion { get; set; }
    }
}
