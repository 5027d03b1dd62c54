/*
 * Lists the update channels: production, test and dev.
 */
namespace Updater.Common.Enumerations
{
  public enum ChannelType
  {
    production,
    test,
    dev
  }
}
