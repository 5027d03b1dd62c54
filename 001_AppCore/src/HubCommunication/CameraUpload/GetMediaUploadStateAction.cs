/*
 * Reads the current camera upload import mode from settings and sends its integer value to the UI
 * as a MediaImportEnabledState message. This is the same message that SetMediaUploadStateAction
 * sends after a change.
 */
using App.Core.CameraUpload.Settings;
using App.Core.HubCommunication.SignalRBoilerplate;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.CameraUpload;

public class GetMediaUploadStateAction : IHubAction
{
    private readonly ICameraUploadSettings _settings;

    public GetMediaUploadStateAction(ICameraUploadSettings settings)
    {
        _settings = settings;
    }

    public async Task Execute(HubActionChannel channel)
    {
        int mediaImportState = (int)_settings.GetImportMode();
        await channel.Send(
            HubMessageNames.App2Ui.MediaImportEnabledState,
            new MediaUploadData { MediaUploadImportMode = mediaImportState });
    }
}
