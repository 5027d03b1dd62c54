/*
 * Models a share's settings: an error flag, the share id, folder and write flags, and three
 * optional limits for password, remaining downloads and validity. Each limit is its own object
 * with an active flag and is created at construction, so a new instance never holds a null limit.
 * RemainingDownloads and ValidityInDays turn their values into nullable results, returning null
 * when the limit is inactive.
 */
namespace Hub.Common.MessageData
{
    public class ShareSettingsData : IHubMessageData
    {
        public bool HasError { get; set; }

        public string ShareId { get; set; }

        public Password Password { get; set; } = new Password();

        public RemainingDownloads RemainingDownloads { get; set; } = new RemainingDownloads();

        public ValidityInDays ValidityInDays { get; set; } = new ValidityInDays();

        public bool IsFolder { get; set; }

        public bool IsWritable { get; set; }

        public bool CanBeWritable { get; set; }
    }

    public class Password
    {
        public bool HasPwd { get; set; }

        public string Pwd { get; set; }
    }

    public class RemainingDownloads
    {
        public bool IsActive { get; set; }

        public long DownloadCount { get; set; }

        /// <summary>
        /// Null signals that the download limit is inactive, whatever DownloadCount holds.
        /// </summary>
        public long? GetDownloadCount()
        {
            if (!IsActive)
            {
                return null;
            }

            return DownloadCount;
        }
    }

    public class ValidityInDays
    {
        public bool IsActive { get; set; }

        public double DaysToLive { get; set; }

        private const double SecondsInADay = 86400.0;

        /// <summary>
        /// Converts a time-to-live in seconds to days and activates the limit; for example, 172800
        /// gives 2.0 days.
        /// </summary>
        public void SetFromTtl(long ttl)
        {
            IsActive = true;
            DaysToLive = ttl / SecondsInADay;
        }

        public long? GetInSeconds()
        {
            // Converts days back to seconds and truncates toward zero, so 1.5 days gives 129600;
            // an inactive limit gives null.
            return IsActive ? (long)(DaysToLive * SecondsInADay) : null;
        }
    }
}
