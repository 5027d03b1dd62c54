/*
 * Sends the UI the multifolders relevant to the user, each mapped to name, local path, formatted
 * add date and human-readable size. A failure while building the list is logged, and the reply is
 * still sent.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Converters;
using Common.Logging;
using Core.MultifolderInterfaces;
using Hub.Common;
using Hub.Common.MessageData.Multifolder;

namespace App.Core.HubCommunication.Multifolder;

public class MultifolderListRequestAction : IHubAction
{
    private readonly IMultifolderFeatureContext _multifolderFeatureContext;
    private readonly ILogger _logger;
    private readonly IByteConverter _byteConverter;

    public MultifolderListRequestAction(IMultifolderFeatureContext multifolderFeatureContext, ILogger logger, IByteConverter byteConverter)
    {
        _multifolderFeatureContext = multifolderFeatureContext;
        _logger = logger;
        _byteConverter = byteConverter;
    }

    public async Task Execute(HubActionChannel channel)
    {
        var responseData = new MultifolderListResponseData();
        try
        {
            // ToList forces the lazy Select to run inside the try, so exceptions from enumeration
            // or mapping are caught here. On failure, Multifolders keeps whatever value the
            // response's constructor gave it. The date uses day.month.year with a 24-hour clock;
            // in .NET custom formats ":" is the culture's time separator, while "." is literal.
            responseData.Multifolders = _multifolderFeatureContext.UserRelevantMultifolderRootInfos().Select(mf =>
                new MultifolderListItem
                {
                    FolderName = mf.Name,
                    FolderPath = mf.LocalPath,
                    DateAdded = $"{mf.DateAdded:dd.MM.yyyy HH:mm}",
                    FolderSize = _byteConverter.GetFormattedStringFromBytes(mf.Size)
                }).ToList();
        }
        catch (Exception ex)
        {
            _logger.Error(ex.Message, ex);
        }
        
        await channel.Send(HubMessageNames.App2Ui.MultifolderList, responseData);
    }
}
