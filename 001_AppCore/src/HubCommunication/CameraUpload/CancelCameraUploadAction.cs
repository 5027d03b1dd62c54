/*
 * Cancels the current camera upload task with the User reason, then sends the UI a
 * CameraUploadUIUsed message with no payload. The cancel call finishes before that message goes
 * out.
 */
using App.Core.CameraUpload;
using App.Core.HubCommunication.SignalRBoilerplate;
using Hub.Common;

namespace App.Core.HubCommunication.CameraUpload;

public class CancelCameraUploadAction : IHubAction
{
    private readonly ICameraUploadStateHolder _stateHolder;

    public CancelCameraUploadAction(ICameraUploadStateHolder stateHolder)
    {
        _stateHolder = stateHolder;
    }

    public async Task Execute(HubActionChannel channel)
    {
        _stateHolder.CancelCurrentTask(CameraUploadCancelReason.User);
        await channel.Send(HubMessageNames.App2Ui.CameraUploadUIUsed);
    }
}
