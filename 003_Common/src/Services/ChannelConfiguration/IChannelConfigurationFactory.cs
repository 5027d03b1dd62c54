namespace Common.Services.ChannelConfiguration
{
    /// <summary>
    /// Hands out the IChannelConfiguration holding the marketing URLs.
    /// </summary>
    public interface IChannelConfigurationFactory
    {
        IChannelConfiguration GetChannel();
    }
}
