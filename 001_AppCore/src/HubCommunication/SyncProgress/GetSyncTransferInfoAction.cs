/*
 * Replies to the UI's progress query by reading the session state. During an up or down sync it
 * fetches transfer counters from the sync process and sends them as
 * CurrentSyncProgressTransferInfo. The connection check comes first, so nothing is queried from
 * the sync process while it is disconnected.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.IPC;
using App.Core.Services;
using Common.Enumerations;
using Common.Logging;
using Hub.Common;
using Hub.Common.MessageData;
using System.Threading.Tasks;

namespace App.Core.HubCommunication.SyncProgress
{
    /// <summary>
    /// Answers transfer-progress queries only while files are uploaded or downloaded.
    /// </summary>
    public class GetSyncTransferInfoAction : IHubAction
    {
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;
        private readonly ILogger _logger;
        private readonly ISession _session;

        public GetSyncTransferInfoAction(ISession session, IAppToSyncCommunicator appToSyncCommunicator, ILogger logger)
        {
            _session = session;
            _appToSyncCommunicator = appToSyncCommunicator;
            _logger = logger;
        }

        public async Task Execute(HubActionChannel channel)
        {
            if (!_appToSyncCommunicator.IsConnectionEstablished)
            {
                _logger.Warn("Action GetSyncTransferInfoAction called with Closed A2SCommunicator. This should not happen.");
                return;
            }

            // Any other state matches no case and falls out of the switch, so the UI gets no reply
            // at all rather than an empty one.
            switch (_session.CurrentSessionState)
            {
                case SessionStateValue.UpSyncInProgress:
                case SessionStateValue.DownSyncInProgress:
                    var syncInfo = _appToSyncCommunicator.GetSyncTransferInfo();
                    // The four byte counters are copied unchanged, e.g. 40 of 100 bytes uploaded
                    // arrives as UploadedBytes 40 and TotalBytesToUpload 100.
                    var data = new SyncTransferInfoData
                    {
                        DownloadedBytes = syncInfo.DownloadedBytes,
                        UploadedBytes = syncInfo.UploadedBytes,
                        TotalBytesToUpload = syncInfo.TotalBytesToUpload,
                        TotalBytesToDownload = syncInfo.TotalBytesToDownload
                    };

                    await channel.Send(HubMessageNames.App2Ui.CurrentSyncProgressTransferInfo, data);
                    break;
            }
        }
    }
}
