/*
 * Builds the container the way a host does: the common, crypt, SQLite and core modules, plus fakes
 * for the services each host registers itself. It then resolves every service whose type lives
 * under a Core namespace, along with ILogger. A registration that needs something no module or
 * fake provides makes its resolve fail, so the test shows which host services the core modules
 * depend on.
 */
using Autofac;
using Autofac.Core;
using Common.Infrastructure;
using Common.Logging;
using Common.Services;
using Common.Services.AppService;
using Common.Services.ShortcutService.ShortcutInformation;
using Core.API;
using Core.Infrastructure;
using Core.IPC;
using Core.Logging;
using Core.OAuth;
using Crypt.Infrastructure;
using Pririnor.Tests.Common;
using SQLite.Infrastructure;
using Xunit;

namespace Pririnor.Tests.Core;

public class CoreIoCConfigTests
{
    [Fact]
    public void Every_core_registration_resolves_once_the_hosts_services_are_there()
    {
        var builder = new ContainerBuilder();
        CommonIoCConfig.AddCommonRegistrations(builder);
        CryptIoCConfig.AddCryptRegistrations(builder);
        SQLiteIoCConfig.AddSQLiteRegistrations(builder);
        CoreIoCConfig.AddCoreRegistrations(builder);
        // What each host (the app or the sync process) registers itself.
        builder.RegisterInstance(Fake.Of<IAppService>(new Dictionary<string, object> { ["AppName"] = "App" }));
        builder.RegisterInstance(Fake.Of<IApiConfiguration>());
        builder.RegisterInstance(Fake.Of<IShortcutDeletionInformationService>());
        builder.RegisterInstance(Fake.Of<ILoggerConfig>());
        builder.RegisterInstance(Fake.Of<IWcfPipeRecoveryHandler>());
        builder.RegisterInstance(Fake.Of<IOAuthAccessTokenHandler>());
        builder.RegisterInstance(Fake.Of<IApiServiceEventManager>());
        using var container = builder.Build();

        // A service type can appear in several registrations, so the list is deduplicated. The
        // count check stops the loop from passing on a filter that matches next to nothing.
        var services = container.ComponentRegistry.Registrations.SelectMany(r => r.Services)
            .Where(s => s is IServiceWithType t && (t.ServiceType.Namespace?.StartsWith("Core") == true || t.ServiceType == typeof(ILogger)))
            .Distinct().ToList();
        Assert.True(services.Count > 60);
        foreach (var service in services)
        {
            Assert.NotNull(container.ResolveService(service));
        }
    }
}
