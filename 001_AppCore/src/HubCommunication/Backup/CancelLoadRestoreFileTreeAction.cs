/*
 * Handles the UI's request to stop a restore-tree load. It reads the cancel-token UUID from the
 * message and cancels the matching token through the shared cancellation service.
 */
using System.Threading.Tasks;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Logging;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Backup
{
    public class CancelLoadRestoreFileTreeAction : IHubAction
    {
        private readonly ICancellationService _cancellationService;
        private readonly ILogger _logger;

        public CancelLoadRestoreFileTreeAction(ICancellationService cancellationService, ILogger logger)
        {
            _cancellationService = cancellationService;
            _logger = logger;
        }

        public async Task Execute(HubActionChannel channel)
        {
            CancelLoadRestoreTreeRequest message = channel.GetMessageData<CancelLoadRestoreTreeRequest>();
            string uuid = message.CancelTokenUuid;
            _logger.Info($"Cancelled LoadRestoreFileTreeAction for UUID {uuid}");
            // Cancel throws ArgumentNullException for a null or empty UUID, and that exception
            // leaves Execute. An unknown UUID only logs a warning.
            _cancellationService.Cancel(uuid);
        }
    }
}
