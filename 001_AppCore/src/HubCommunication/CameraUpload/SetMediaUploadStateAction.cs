/*
 * Applies the import mode chosen in the UI, then echoes the received data back as a
 * MediaImportEnabledState message to confirm it. Any exception, whether from reading the message,
 * saving the setting or sending, is logged and swallowed, so in that case the UI gets no
 * confirmation.
 */
using App.Core.CameraUpload.Settings;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Logging;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.CameraUpload;

public class SetMediaUploadStateAction : IHubAction
{
    private readonly ICameraUploadSettings _settings;
    private readonly ILogger _logger;

    public SetMediaUploadStateAction(ICameraUploadSettings settings, ILogger logger)
    {
        _settings = settings;
        _logger = logger;
    }

    public async Task Execute(HubActionChannel channel)
    {
        try
        {
            var mediaUploadImportMode = channel.GetMessageData<MediaUploadData>();
            // The cast from int is not range-checked. An integer with no named
            // CameraUploadImportMode member is passed to SetImportMode unchanged.
            _settings.SetImportMode((CameraUploadImportMode)mediaUploadImportMode.MediaUploadImportMode);
            await channel.Send(HubMessageNames.App2Ui.MediaImportEnabledState, mediaUploadImportMode);
        }
        catch (Exception ex)
        {
            _logger.Error("SetMediaUploadStateAction: SetImportMode failed!", ex);
        }
    }
}
