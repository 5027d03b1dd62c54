/*
 * Registers the shared services with Autofac: the API configuration provider, the app service, a
 * shortcut deletion service and one channel configuration per ChannelType key.
 */
using Autofac;
using Common.Services;
using Common.Services.AppService;
using Common.Services.ChannelConfiguration;
using Common.Services.ShortcutService.ShortcutInformation;
using Pririnor.Shared.ApiConfigurations;
using Pririnor.Shared.ChannelConfigurations;

namespace Pririnor.Shared
{
  public static class SharedIoCConfig
  {
    public static void AddSharedRegistrations(ContainerBuilder builder)
    {
      // SingleInstance makes both interfaces resolve to the same object, so the choice made in
      // Initialize is shared by every consumer.
      builder.RegisterType<ApiConfigurationProvider>().As<IApiConfiguration>().As<IApiConfigurationProvider>().SingleInstance();
      // With no lifetime given, Autofac's default applies and each resolution creates a new
      // AppService.
      builder.RegisterType<AppService>().As<IAppService>();
      builder.RegisterType<TeamFolderRootShortcutDeletionInformationService>().As<IShortcutDeletionInformationService>();
      // Consumers must resolve by key; a plain IChannelConfiguration is not registered here.
      builder.RegisterType<ProductionChannelConfiguration>().Keyed<IChannelConfiguration>(ChannelType.Production);
      builder.RegisterType<TestChannelConfiguration>().Keyed<IChannelConfiguration>(ChannelType.Test);
      builder.RegisterType<DevChannelConfiguration>().Keyed<IChannelConfiguration>(ChannelType.Dev);
    }
  }
}
