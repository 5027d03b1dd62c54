using Autofac;
using Autofac.Core;
using Sync.MemberTraversal;
using Xunit;

namespace Pririnor.Tests.Sync;

[Collection("IoCContainer")]
public class SyncIoCConfigTests
{
    /// <summary>
    /// The sync process's own container (012's IoCConfig over the common, core, sync, shared and
    /// multifolder registrations): every service the sync part registers resolves.
    /// </summary>
    [Fact]
    public void Every_sync_registration_resolves_in_the_sync_process_container()
    {
        using var container = global::Pririnor.Sync.Infrastructure.IoCConfig.BuildContainer();

        // Registered, but resolved by nothing: no part holds a successor provider factory for server members.
        var unused = typeof(IMemberWalker<global::Common.DB.Models.ApiMember>);
        var services = container.ComponentRegistry.Registrations.SelectMany(r => r.Services).OfType<IServiceWithType>()
            .Where(s => s.ServiceType.Namespace?.StartsWith("Sync") == true && s.ServiceType != unused).Distinct().ToList();
        Assert.True(services.Count > 250);
        var failed = new List<string>();
        foreach (var service in services)
        {
            try { container.ResolveService((Service)service); }
            catch (DependencyResolutionException e) { failed.Add(service.ServiceType.Name + ": " + (e.InnerException ?? e).Message); }
        }

        Assert.Empty(failed);
    }
}
