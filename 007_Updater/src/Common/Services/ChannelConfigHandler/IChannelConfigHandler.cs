using Updater.Common.Enumerations;

namespace Updater.Common.Services.ChannelConfigHandler
{
    /// <summary>
    /// Provides an interface for identifying the channel to use.
    /// </summary>
    public interface IChannelConfigHandler
    {
        /// <summary>
        /// Identifies which channel to use.
        /// </summary>
        /// <returns>The identified channel type.</returns>
        ChannelType GetChannelType();
    }
}
