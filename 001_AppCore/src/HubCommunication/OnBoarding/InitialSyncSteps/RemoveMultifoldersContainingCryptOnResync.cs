/*
 * First stage of a crypt-enabled resync, chained from ReSyncStep. Each multifolder path for which
 * HasContainerChild holds is removed through the crypt-specific removal and counted in
 * context.RemovedMultifolders. ReSyncWithCryptKeyStep then continues.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Adapter;
using Core.Crypt;
using Core.MultifolderInterfaces;

namespace App.Core.HubCommunication.OnBoarding.InitialSyncSteps;

public partial class RemoveMultifoldersContainingCryptOnResync : IInitialSyncStep
{
    private IMultifolderFeatureContext _multifolderFeatureContext;
    private IDirectory _directory;
    private ILocalContainerIni _localContainerIni;

    public RemoveMultifoldersContainingCryptOnResync(IMultifolderFeatureContext multifolderFeatureContext, IDirectory directory, ILocalContainerIni localContainerIni)
    {
        _multifolderFeatureContext = multifolderFeatureContext;
        _directory = directory;
        _localContainerIni = localContainerIni;
    }

    public async Task Execute(InitialSyncContext context)
    {
        IEnumerable<string> multifoldersToDelete = _multifolderFeatureContext.GetMultifolderPaths();
        
        // Removals are awaited one at a time. An exception from any of them ends the loop, and the
        // follow-up step is not reached.
        foreach (var path in multifoldersToDelete)
        {
           if (HasContainerChild(path))
           {
               await _multifolderFeatureContext.RemoveFromInitialSyncWithCrypt(path);
               context.RemovedMultifolders++;
           }
        }
        
        // Runs even when nothing was removed, in which case RemovedMultifolders is unchanged.
        await context.Factory.CreateReSyncWithCryptKeyStep().Execute(context);
    }
}
