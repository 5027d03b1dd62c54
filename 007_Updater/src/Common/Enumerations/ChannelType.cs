namespace Updater.Common.Enumerations
{
    /// <summary>
    /// Represents the channel specifier.
    /// </summary>
    public enum ChannelType
    {
        /// <summary>
        /// Production channel.
        /// </summary>
        production,
        /// <summary>
        /// Test channel.
        /// </summary>
        test,
        /// <summary>
        /// Development channel.
        /// </summary>
        dev
    }
}
