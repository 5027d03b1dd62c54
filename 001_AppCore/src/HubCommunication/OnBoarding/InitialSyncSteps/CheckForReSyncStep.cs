/*
 * First decision in the pipeline: it separates a brand-new setup from a resync.
 */
using System.Threading.Tasks;

namespace App.Core.HubCommunication.OnBoarding.InitialSyncSteps
{
    public class CheckForReSyncStep : IInitialSyncStep
    {
        public async Task Execute(InitialSyncContext context)
        {
            // Common validation runs only when the user has no previous sync folder and the
            // request is not a folder-error resync. For example, an empty old path with IsResync
            // false takes this branch; any set old path, or IsResync true, goes to ReSyncStep.
            if (string.IsNullOrEmpty(context.OldSyncFolderPath) && !context.IsFolderErrorResync)
            {
                await context.Factory.CreateCommonValidateSyncFolderStep().Execute(context);
            }
            else
            {
                await context.Factory.CreateReSyncStep().Execute(context);
            }
        }
    }
}
