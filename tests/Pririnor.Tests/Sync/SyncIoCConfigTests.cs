using Autofac;
using Autofac.Core;
using Common.Infrastructure;
using Common.Lifecycle;
using Common.Logging;
using Core.Infrastructure;
using Core.MultifolderInterfaces;
using Core.Services;
using Core.Sync;
using Pririnor.Shared;
using Pririnor.Tests.Common;
using Sync.Infrastructure;
using Sync.MemberTraversal;
using Sync.MultifolderInterfaces;
using Sync.Persistence;
using Sync.Persistence.SDSManagement;
using Sync.Services;
using Sync.SyncEngine;
using Xunit;

namespace Pririnor.Tests.Sync;

[Collection("IoCContainer")]
public class SyncIoCConfigTests
{
    /// <summary>
    /// The sync process's container as its start builds it (common, core, sync and shared
    /// registrations), with fakes for what the multifolder part and the process itself add.
    /// </summary>
    [Fact]
    public void Every_sync_registration_resolves_once_the_hosts_parts_are_there()
    {
        var builder = new ContainerBuilder();
        CommonIoCConfig.AddCommonRegistrations(builder);
        CoreIoCConfig.AddCoreRegistrations(builder);
        SyncIoCConfig.AddRegistrations(builder);
        SharedIoCConfig.AddSharedRegistrations(builder);
        foreach (var host in new[] { typeof(ILogger), typeof(ISyncFolder), typeof(IMultifolderFeatureSyncContext), typeof(IValidationRuleProvider),
                     typeof(IContainerMovedMemory), typeof(IApiPathFactory), typeof(ISyncDataStoreContainer), typeof(ISyncDataStore),
                     typeof(ISyncFolderWatcher), typeof(IUploadRequestSizeService), typeof(IDownloadRequestSizeService), typeof(IPortConfig), typeof(ISyncDataStoreCreator) })
        {
            builder.RegisterInstance(typeof(Fake).GetMethod(nameof(Fake.Of))!.MakeGenericMethod(host).Invoke(null, [null])!).As(host);
        }

        builder.RegisterType<FenbeNixR2LPlainPathMapperFactory>().As<IR2LPlainPathMapperFactory>();
        using var container = builder.Build();

        var failed = new List<string>();
        // Registered, but resolved by nothing: no part holds a successor provider factory for server members.
        var unused = typeof(IMemberWalker<global::Common.DB.Models.ApiMember>);
        var services = container.ComponentRegistry.Registrations.SelectMany(r => r.Services).OfType<IServiceWithType>()
            .Where(s => s.ServiceType.Namespace?.StartsWith("Sync") == true && s.ServiceType != unused).Distinct().ToList();
        Assert.True(services.Count > 250);
        foreach (var service in services)
        {
            try { container.ResolveService((Service)service); }
            catch (DependencyResolutionException e) { failed.Add(service.ServiceType.Name + ": " + (e.InnerException ?? e).Message.Replace("\n", " ")); }
        }

        Assert.Empty(failed);
    }
}
