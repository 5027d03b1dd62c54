/*
 * Handles the UI's request to set up the initial sync. It builds the step context, runs the step
 * pipeline starting from the tree-cache save step, and sends the resulting response. If the steps
 * removed any multifolders, the user is notified after the reply is sent.
 */
using App.Core.HubCommunication.OnBoarding.InitialSyncSteps;
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.Notifications;
using Hub.Common;
using System.Linq;
using System.Threading.Tasks;

namespace App.Core.HubCommunication.OnBoarding
{
    public class SetUpInitialSyncAction(
        IInitialSyncStepFactory initialSyncStepFactory,
        IUiNotificationService notificationService) : IHubAction
    {
        private readonly IInitialSyncStepFactory _initialSyncStepFactory = initialSyncStepFactory;
        private readonly IUiNotificationService _notificationService = notificationService;
        public async Task Execute(HubActionChannel channel)
        {
            var context = _initialSyncStepFactory.BuildContext(channel);
            // Keeps every node whose isMultifolder is not true. This drops the multifolder entries
            // added to the onboarding tree, so they do not reach the space calculation or the
            // subscription setup, both of which read FinalSelectiveSyncNodes.
            context.ReplaceSelectiveSyncNodes(context.FinalSelectiveSyncNodes.Where(node => node.isMultifolder != true).ToList());

            var saveTreeViewCacheStep = _initialSyncStepFactory.CreateSaveTreeViewCacheStep();
            await saveTreeViewCacheStep.Execute(context);

            // Sent after the awaited step returns, so it carries whatever the steps wrote into the
            // response by then.
            await channel.Send(HubMessageNames.App2Ui.INITIAL_SYNC_SETUP_RESPONSE, context.Response);

            if (context.RemovedMultifolders > 0)
            {
                _notificationService.ShowRemovedMultifoldersDuringInitalSync(context.RemovedMultifolders);
            }
        }
    }
}
