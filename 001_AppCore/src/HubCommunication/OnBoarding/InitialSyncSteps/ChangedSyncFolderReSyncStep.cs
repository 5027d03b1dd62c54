/*
 * Resync branch taken when the sync folder path changes. If the old folder still exists, its
 * content has to be considered, so move validation runs; otherwise there is nothing to move and
 * common validation applies.
 */
using Common.Adapter;
using System.Threading.Tasks;

namespace App.Core.HubCommunication.OnBoarding.InitialSyncSteps
{
    public class ChangedSyncFolderReSyncStep(IDirectory directory) : IInitialSyncStep
    {
        private readonly IDirectory _directory = directory;

        public async Task Execute(InitialSyncContext context)
        {
            // Exists is checked at the moment this step runs, so a folder deleted after the
            // context was built takes the common path.
            if (_directory.Exists(context.OldSyncFolderPath))
            {
                await context.Factory.CreateMoveValidateSyncFolderStep().Execute(context);
            }
            else
            {
                await context.Factory.CreateCommonValidateSyncFolderStep().Execute(context);
            }
        }
    }
}
