/*
 * Answers the UI's request for free drive letters. The fetcher's characters are converted to
 * strings and sent in an AvailableDriveLettersData message; the request itself is not read.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.Services;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Drive;

public class GetAvailableDriveLettersAction : IHubAction
{
    private readonly IFreeDriveLetterFetcher _freeDriveLetterFetcher;

    public GetAvailableDriveLettersAction(IFreeDriveLetterFetcher freeDriveLetterFetcher)
    {
        _freeDriveLetterFetcher = freeDriveLetterFetcher;
    }

    public async Task Execute(HubActionChannel channel)
    {
        var data = GetAvailableDriveLettersData();
        await channel.Send(HubMessageNames.App2Ui.GetAvailableDriveLettersResponse, data);
    }

    private AvailableDriveLettersData GetAvailableDriveLettersData()
    {
        var driveLetters = GetAvailableDriveLetters();

        return new AvailableDriveLettersData(){AvailableDriveLetters = driveLetters};
    }

    private string[] GetAvailableDriveLetters()
    {
        // Each char becomes a one-letter string, for example 'Z' becomes "Z". An empty fetch
        // result sends an empty array.
        return _freeDriveLetterFetcher.GetFreeDriveLetters().Select(c => c.ToString()).ToArray();
    }
}
