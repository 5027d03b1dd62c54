/*
 * Triggers the marketing messages when the UI asks. It sends no reply on the channel.
 */
using App.Core.HubCommunication.OnBoarding;
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.Services;
using Hub.Common;
using Hub.Common.MessageData;
using System.Threading.Tasks;

namespace App.Core.HubCommunication.OnBoarding
{
    public class ShowMarketingMessageAction : IHubAction
    {
        private readonly IMarketingMessageService _marketingMessageService;

        public ShowMarketingMessageAction(IMarketingMessageService marketingMessageService)
        {
            _marketingMessageService = marketingMessageService;
        }

        /// <summary>
        /// ShowMessages is called synchronously, and the method returns an already completed task.
        /// </summary>
        public Task Execute(HubActionChannel channel)
        {
            _marketingMessageService.ShowMessages();

            return Task.CompletedTask;
        }
    }
}
