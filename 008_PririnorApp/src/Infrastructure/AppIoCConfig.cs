/*
 * Registers this app's Autofac services: the production error-report email configuration, then its
 * own implementations of four core interfaces. Autofac resolves a service to its last
 * registration, so these take over only if they are added after the core ones.
 */
using App.Core.ErrorReport;
using App.Core.HubCommunication.LifetimeManagement.ProcessManagement;
using App.Core.ProcessManagement;
using App.Core.Services;
using Autofac;
using FenbeNix.App.Services.LocalizationService;
using Pririnor.App.ErrorReport.Configuration;
using Pririnor.App.Migrations;
using Pririnor.App.ProcessManagement;

namespace Pririnor.App.Infrastructure;

public static class AppIoCConfig
{
    public static void AddCommonRegistrations(ContainerBuilder builder)
    {
        builder.RegisterType<ProductionErrorReportEmailConfiguration>().As<IErrorReportEmailConfiguration>();

        OverwriteCoreRegistrations(builder);
    }

    private static void OverwriteCoreRegistrations(ContainerBuilder builder)
    {
        // Single shared instance per container; the other three get Autofac's default of a new
        // instance per resolve.
        builder.RegisterType<LocalizedMessageService>().As<ILocalizedMessageService>().SingleInstance();
        builder.RegisterType<ProcessCommandParameters>().As<IProcessCommandParameters>();
        builder.RegisterType<PririnorTempFolderPathProvider>().As<ITempFolderPathProvider>();
        builder.RegisterType<ReleaseProcessPathProvider>().As<IProcessPathProvider>();
    }
}
