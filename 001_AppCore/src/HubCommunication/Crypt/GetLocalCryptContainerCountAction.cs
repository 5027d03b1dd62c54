/*
 * Answers the UI with the number of synced crypt containers as reported by the export helper.
 */
using App.Core.Crypt;
using static Hub.Common.HubMessageNames;
using Hub.Common.MessageData;
using System.Threading.Tasks;
using App.Core.HubCommunication.SignalRBoilerplate;

namespace App.Core.HubCommunication.Crypt;

public class GetLocalCryptContainerCountAction : IHubAction
{
    private readonly ILocalCryptEntryExportHelper _localCryptEntryExportHelper;

    public GetLocalCryptContainerCountAction(ILocalCryptEntryExportHelper localCryptEntryExportHelper)
    {
        _localCryptEntryExportHelper = localCryptEntryExportHelper;
    }

    public async Task Execute(HubActionChannel channel)
    {
        // The count is taken fresh on each request and is not cached here.
        var result = _localCryptEntryExportHelper.GetSyncedContainerCount();
        var response = new LocalCryptContainerCountData {ContainerCount = result};
        await channel.Send(App2Ui.LocalCryptContainerCountResponse, response);
    }
}
