/*
 * Builds the sync process's Autofac container and checks that it resolves the program, and that
 * the excluded-path checker and chunk-size provider come out as the sync-specific types.
 */
using Autofac;
using Core.Services;
using Pririnor.Sync.Infrastructure;
using Sync.Services;
using Sync.Services.ChunkSizeProvider;
using Xunit;
using SyncProgramType = Sync.Infrastructure.SyncProgram;

namespace Pririnor.Tests.SyncProgram;

public class SyncContainerTests
{
    [Fact]
    public void The_sync_process_container_resolves_SyncProgram_with_its_own_overrides_winning()
    {
        using var container = IoCConfig.BuildContainer();

        Assert.NotNull(container.Resolve<SyncProgramType>());
        // The overrides are registered after the common, core and sync defaults, so they win.
        Assert.IsType<FenbeNixExcludedPathChecker>(container.Resolve<IExcludedPathChecker>());
        Assert.IsType<DynamicChunkSizeProvider>(container.Resolve<IChunkSizeProvider>());
        // Two resolutions returning the same object show that the chunk-size provider is one
        // shared instance within this container.
        Assert.Same(container.Resolve<IChunkSizeProvider>(), container.Resolve<IChunkSizeProvider>());
    }
}
