/*
 * Registers hub services in two containers. AddHubServices fills the Microsoft service collection,
 * and AddHubRegistrations fills an Autofac builder.
 */
using Autofac;
using Hub.Security;
using Hub.Security.Adapter;
using Microsoft.Extensions.DependencyInjection;

namespace Hub.Infrastructure;

public static class HubIoCConfig
{
    public static void AddHubServices(this IServiceCollection services)
    {
        services.AddSingleton<IUiBrokerReflectionHelper, UiBrokerReflectionHelper>();
        // Transient, so each resolution builds a new dependency bundle.
        services.AddTransient<IHubProtocolDependencies, HubProtocolDependencies>();
    }

    public static void AddHubRegistrations(ContainerBuilder builder)
    {
        // One shared Hub instance answers every IHub resolution.
        builder.RegisterType<Hub>()
            .As<App.Core.HubCommunication.Interfaces.IHub>()
            .SingleInstance();
        
        builder.RegisterType<NetCoreServiceLocator>()
            .As<INetCoreServiceLocator>();

        // Single instance, so every consumer sees the same connection state.
        builder.RegisterType<SingleConnectionManager>()
            .As<App.Core.HubCommunication.Interfaces.ISingleConnectionManager>()
            .SingleInstance();

        builder.RegisterType<ReadOnlySequenceConverter>()
            .As<IReadOnlySequenceConverter>();
    }
}
