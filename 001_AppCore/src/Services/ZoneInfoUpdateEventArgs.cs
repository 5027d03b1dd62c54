/*
 * Tells ZoneInfoUpdateStatusChanged listeners whether a zone-info fetch is running.
 */
namespace App.Core.Services
{
    public class ZoneInfoUpdateEventArgs
    {
        public bool IsUpdating { get; set; }
    }
}
