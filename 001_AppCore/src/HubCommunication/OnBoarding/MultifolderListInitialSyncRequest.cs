/*
 * Sends the UI the list of multifolders relevant to onboarding. Each folder's name, local path,
 * date added and size are turned into display strings.
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Converters;
using Common.Logging;
using Hub.Common;
using Hub.Common.MessageData;
using Hub.Common.MessageData.Multifolder;
using System;
using System.Linq;
using System.Threading.Tasks;
using Core.MultifolderInterfaces;

namespace App.Core.HubCommunication.OnBoarding
{
    public class MultifolderListInitialSyncRequest : IHubAction
    {
        private readonly IMultifolderFeatureContext _multifolderFeatureContext;
        private readonly ILogger _logger;
        private readonly IByteConverter _byteConverter;


        public MultifolderListInitialSyncRequest(IMultifolderFeatureContext multifolderFeatureContext, ILogger logger, IByteConverter byteConverter)
        {
            _multifolderFeatureContext = multifolderFeatureContext;
            _logger = logger;
            _byteConverter = byteConverter;
        }

        public async Task Execute(HubActionChannel channel)
        {
            var multifolderListResponseData = new MultifolderListResponseData();

            // Any exception is logged, and the response is still sent with Multifolders left as
            // the new object's default. The UI therefore always gets a reply.
            try
            {
                multifolderListResponseData.Multifolders = _multifolderFeatureContext
                    .UserRelevantOnboardingMultifolderRootInfos()
                    .Select(mf => new MultifolderListItem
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

            await channel.Send(HubMessageNames.App2Ui.MULTIFOLDERS_INITIAL_SYNC_LIST_RESPONSE, multifolderListResponseData);
        }
    }
}
