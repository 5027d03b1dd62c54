namespace Updater.App.Services
{
    /// <summary>
    /// Provides an interface for the various ways we fetch prenotification html
    /// </summary>
    public interface IPreNotificationProvider
    {
        /// <summary>
        /// This method downloads the prenotification html string from a url in the requested language.
        /// </summary>
        /// <param name="preNotificationUrl">The fully qualified url to fetch the html from</param>
        /// <param name="language">The language we'd like to get the pre-notification in</param>
        /// <returns>The downloaded pre-notification html as a string</returns>
        string DownloadPreNotificationFromUrl(string preNotificationUrl, string language);
    }
}
