/*
 * Builds the Autofac container for the maintenance service. The shared core registrations go in
 * first, then this assembly's implementations of the constants, host controller, update executer,
 * settings and service controller interfaces. Program resolves the service controller from this
 * container, and the update executer builds a fresh container of its own on each call.
 */
using Autofac;
using Pririnor.Updater.MaintenanceService.Constants;
using Pririnor.Updater.MaintenanceService.Services;
using Updater.Common.Services;
using Updater.Core.MaintenanceService.Constants;
using Updater.Core.MaintenanceService.Infrastructure;
using Updater.Core.MaintenanceService.Services;

namespace Pririnor.Updater.MaintenanceService.Infrastructure
{
    public static class IoCConfig
    {
        public static IContainer BuildContainer()
        {
            var builder = new ContainerBuilder();
            // Core types are registered first because Autofac uses the last registration of a
            // service as its default, so the registrations below win wherever they overlap.
            builder.RegisterCoreTypes();

            RegisterConstants(builder);
            RegisterServices(builder);

            return builder.Build();
        }

        private static void RegisterConstants(ContainerBuilder builder)
        {
            builder.RegisterType<MaintenanceServiceConstants>().As<IMaintenanceServiceConstants>();
        }

        private static void RegisterServices(ContainerBuilder builder)
        {
            builder.RegisterType<PririnorServiceHostController>().As<IServiceHostController>();
            builder.RegisterType<PririnorUpdateServiceExecuter>().As<IUpdateServiceExecuter>();
            builder.RegisterType<PririnorUpdaterSettings>()
                .As<IUpdaterSettings>();
            builder.RegisterType<PririnorMaintenanceServiceController>().As<IMaintenanceServiceController>();
        }
    }
}
