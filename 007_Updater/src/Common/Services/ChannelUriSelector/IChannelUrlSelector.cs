namespace Updater.Common.Services.ChannelUriSelector
{
    /// <summary>
    /// Selects the correct uri based on channel configuration.
    /// </summary>
    public interface IChannelUrlSelector
    {
        /// <summary>
        /// Channel specific update config uri.
        /// </summary>
        /// <returns>A Uri as a string.</returns>
        string GetUpdateConfigUrlForCurrentChannel();

        /// <summary>
        /// Channel specific setup uri.
        /// </summary>
        /// <returns>A Uri as a string.</returns>
        string GetSetupUrlForCurrentChannel();

        /// <summary>
        /// Channel specific updater uri.
        /// </summary>
        /// <returns>A Uri as a string.</returns>
        string GetUpdaterUrlForCurrentChannel();

        /// <summary>
        /// Channel specific MaintenanceService uri.
        /// </summary>
        /// <returns>A Uri as a string.</returns>
        string GetMaintenanceServiceUrlForCurrentChannel();

        /// <summary>
        /// Channel specific prenotification uri.
        /// </summary>
        /// <returns>A Uri as a string.</returns>
        string GetPreNotificationUrlForCurrentChannel();
    }
}
