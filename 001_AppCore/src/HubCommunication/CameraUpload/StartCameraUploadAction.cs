/*
 * Starts a content scan for the requested device and returns at once. The message data is read on
 * the calling path.
 */
using App.Core.CameraUpload;
using App.Core.HubCommunication.SignalRBoilerplate;
using Hub.Common.MessageData.CameraUpload;

namespace App.Core.HubCommunication.CameraUpload;

public class StartCameraUploadAction : IHubAction
{
    private readonly ICameraUploadMainProcessContentLoader _processContentLoader;

    public StartCameraUploadAction(ICameraUploadMainProcessContentLoader processContentLoader)
    {
        _processContentLoader = processContentLoader;
    }

    public Task Execute(HubActionChannel channel)
    {
        var data = channel.GetMessageData<StartCameraUpload>();
        // The scan runs on the thread pool and its task is not awaited, so the hub handler is not
        // blocked and exceptions from the scan are not observed here.
        Task.Run(() =>
        {
            return _processContentLoader.StartDeviceContentScan(data.DeviceId);
        });
        return Task.CompletedTask;
    }
}
