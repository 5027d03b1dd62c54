/*
 * Builds a container from the common registrations plus four instances that the host must supply,
 * then resolves every registered service type whose namespace starts with "Common". A service
 * whose dependencies cannot be built makes Resolve throw and fails the test.
 */
using Autofac;
using Autofac.Core;
using Common.Infrastructure;
using Common.Logging;
using Common.Services;
using Common.Services.AppService;
using Common.Services.ShortcutService.ShortcutInformation;
using Xunit;

namespace Pririnor.Tests.Common;

public class CommonIoCConfigTests
{
    [Fact]
    public void Every_common_registration_resolves_once_the_hosts_services_are_there()
    {
        var builder = new ContainerBuilder();
        CommonIoCConfig.AddCommonRegistrations(builder);
        builder.RegisterInstance(Fake.Of<IAppService>(new Dictionary<string, object> { ["AppName"] = "App" }));
        builder.RegisterInstance(Fake.Of<ILogger>());
        builder.RegisterInstance(Fake.Of<IApiConfiguration>());
        builder.RegisterInstance(Fake.Of<IShortcutDeletionInformationService>());
        using var container = builder.Build();

        // Gathers the distinct service types of all registrations, keeping only typed services in
        // a namespace that starts with "Common".
        var services = container.ComponentRegistry.Registrations
            .SelectMany(r => r.Services).OfType<TypedService>().Select(s => s.ServiceType)
            .Where(t => t.Namespace?.StartsWith("Common") == true).Distinct().ToList();
        // Requiring more than 90 types keeps a filter that finds almost nothing from letting the
        // loop pass without checking anything.
        Assert.True(services.Count > 90);
        foreach (var service in services)
        {
            Assert.NotNull(container.Resolve(service));
        }
    }
}
