/*
 * Builds the container and stores it globally, then resolves and runs the sync program with the
 * parsed arguments.
 */
using Autofac;
using Common.IoC;
using Pririnor.Shared;
using Pririnor.Sync.Infrastructure;
using Common.Services.SystemPathBuilder;
using Sync;
using Sync.Infrastructure;
using System;

namespace Pririnor.Sync;

public class Program
{
    public static void Main(string[] args)
    {
        try
        {
            IoCContainer.Container = IoCConfig.BuildContainer();
            IoCContainer.Container.Resolve<SyncProgram>().Run(SyncProgramArguments.Create(args));
        }
        catch (Exception error)
        {
            // Any startup failure is logged here instead of being rethrown.
            SyncProcessStartErrorLogger.Log(new AppService(new SystemPathBuilder()), error);
        }
    }
}
