/*
 * Replies to the UI with the devices from the most recent scan that the state holder keeps; it
 * does not start a new scan. Each device becomes a message object carrying its id, display name
 * and drive letters, with the letters put into a new list. If no devices were scanned, an empty
 * list is sent.
 */
using App.Core.CameraUpload;
using App.Core.HubCommunication.SignalRBoilerplate;
using Hub.Common;
using Hub.Common.MessageData.CameraUpload;
using System.Linq;

namespace App.Core.HubCommunication.CameraUpload;

public class ConnectedDevicesAction : IHubAction
{
    private readonly ICameraUploadStateHolder _stateHolder;

    public ConnectedDevicesAction(ICameraUploadStateHolder stateHolder)
    {
        _stateHolder = stateHolder;
    }

    public async Task Execute(HubActionChannel channel)
    {
        var scannedDevices = _stateHolder.GetLastScannedDevices();
        var data = new ConnectedDevicesResponse
        {
            Devices = scannedDevices.Select(d => new ConnectedDevice
                {
                    DeviceId = d.DeviceId,
                    DriveLetters = d.DriveLetters.ToList(),
                    DeviceDisplayName = d.DeviceDisplayName
                })
                .ToList()
        };
        await channel.Send(HubMessageNames.App2Ui.CameraUploadConnectedDevices, data);
    }
}
