/*
 * Reads a device id from the incoming message and adds it to the camera upload blacklist. No reply
 * is sent, and the method returns an already completed task because all of its work is
 * synchronous.
 */
using App.Core.CameraUpload.Settings;
using App.Core.HubCommunication.SignalRBoilerplate;
using Hub.Common.MessageData.CameraUpload;

namespace App.Core.HubCommunication.CameraUpload;

public class BlacklistDeviceForCameraUploadAction : IHubAction
{
    private readonly ICameraUploadBlacklistedDevicesProvider _blacklistedDevicesProvider;

    public BlacklistDeviceForCameraUploadAction(ICameraUploadBlacklistedDevicesProvider blacklistedDevicesProvider)
    {
        _blacklistedDevicesProvider = blacklistedDevicesProvider;
    }

    public Task Execute(HubActionChannel channel)
    {
        var blacklistData = channel.GetMessageData<BlacklistDeviceData>();
        _blacklistedDevicesProvider.AddToBlacklist(blacklistData.DeviceId);
        return Task.CompletedTask;
    }
}
