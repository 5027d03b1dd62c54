/*
 * Declares reading which update channel (production, test or dev) is configured.
 */
using Updater.Common.Enumerations;

namespace Updater.Common.Services.ChannelConfigHandler
{
  public interface IChannelConfigHandler
  {
    ChannelType GetChannelType();
  }
}
