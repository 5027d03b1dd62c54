/*
 * Chooses the first matching resync branch, in fixed order: crypt enabled, then a changed sync
 * folder path, then a folder-error resync, and otherwise saving the folder directly.
 */
using System.Threading.Tasks;

namespace App.Core.HubCommunication.OnBoarding.InitialSyncSteps;

public class ReSyncStep :IInitialSyncStep
{
    public async Task Execute(InitialSyncContext context)
    {
        // Crypt takes precedence: a changed path with crypt enabled still takes this branch. The
        // path comparison below is ordinal and case-sensitive, and OldSyncFolderPath must not be
        // null.
        if (context.HasCryptEnabled)
        {
            await context.Factory.CreateRemoveMultifoldersContainingCryptOnResyncStep().Execute(context);
        }
        else if (!context.OldSyncFolderPath.Equals(context.NewSyncFolderPath))
        {
            await context.Factory.CreateChangedSyncFolderReSyncStep().Execute(context);
        }
        else if (context.IsFolderErrorResync)
        {
            await context.Factory.CreateCommonValidateSyncFolderStep().Execute(context);
        }
        else
        {
            await context.Factory.CreateSaveSyncFolderStep().Execute(context);
        }
    }
}
