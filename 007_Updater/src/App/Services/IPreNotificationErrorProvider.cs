namespace Updater.App.Services
{
    /// <summary>
    /// Supplies fallback html when the prenotification download fails.
    /// </summary>
    public interface IPreNotificationErrorProvider
    {
        /// <summary>
        /// Fallback pre-notification html string to be displayed in case of pre-notification could not
        ///     be downloaded
        /// </summary>
        /// <param name="language">Language key for specific language related error string.</param>
        /// <returns>Formatted string of html content, in case of a choiced language could not be
        ///     found returns default language's string</returns>
        string GetPreNotificationErrorHtml(string language);
    }
}
