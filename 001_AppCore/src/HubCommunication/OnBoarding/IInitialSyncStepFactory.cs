/*
 * BuildContext turns a HubActionChannel into the InitialSyncContext that IInitialSyncStep.Execute
 * takes. Each other member returns one step and takes no arguments. A caller can therefore build a
 * context and pass it to whichever steps it creates.
 */
using App.Core.HubCommunication.OnBoarding.InitialSyncSteps;
using App.Core.HubCommunication.SignalRBoilerplate;

namespace App.Core.HubCommunication.OnBoarding
{
    public interface IInitialSyncStepFactory
    {
        InitialSyncContext BuildContext(HubActionChannel channel);

        IInitialSyncStep CreateSaveTreeViewCacheStep();

        IInitialSyncStep CreateCheckForReSyncStep();

        IInitialSyncStep CreateReSyncStep();

        IInitialSyncStep CreateCommonValidateSyncFolderStep();

        IInitialSyncStep CreateSaveSyncFolderStep();

        IInitialSyncStep CreateSetRootNodesIfNeededStep();

        IInitialSyncStep CreateFinalizeInitialSyncStep();

        IInitialSyncStep CreateChangedSyncFolderReSyncStep();

        IInitialSyncStep CreateMoveValidateSyncFolderStep();

        IInitialSyncStep CreateMoveSyncFolderContentStep();

        IInitialSyncStep CreateReSyncWithCryptKeyStep();

        IInitialSyncStep CreateRemoveMultifoldersContainingCryptOnResyncStep();
    }
}
