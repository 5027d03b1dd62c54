/*
 * Shows a UI notification when the user's available space falls below the threshold.
 * NotifyIfThresholdExceeded stops early when the current space is not valid or refreshing all
 * users' space fails; only then does it read the available space, compare it and format it for the
 * message.
 */
using App.Core.Notifications;
using Common.Converters;

namespace App.Core.Services
{
    public class QuotaThresholdNotificator : IQuotaThresholdNotificator
    {
        private readonly IUserSpaceService _userSpaceService;
        private readonly IQuotaThresholdProvider _quotaThresholdProvider;
        private readonly IByteConverter _byteConverter;
        private readonly IUiNotificationService _uiNotificationService;

        public QuotaThresholdNotificator(IUserSpaceService userSpaceService, IQuotaThresholdProvider quotaThresholdProvider, IByteConverter byteConverter,
            IUiNotificationService uiNotificationService)
        {
            _userSpaceService = userSpaceService;
            _quotaThresholdProvider = quotaThresholdProvider;
            _byteConverter = byteConverter;
            _uiNotificationService = uiNotificationService;
        }

        public void NotifyIfThresholdExceeded()
        {
            if (!_userSpaceService.HasValidAvailableSpace())
            {
                return;
            }

            // Space is refreshed before reading, so the comparison uses the updated value; a false
            // result ends the check without notifying.
            var allUsersSpaceInformationResult = _userSpaceService.UpdateAllUsersSpaceInformation();
            if (!allUsersSpaceInformationResult.Result)
            {
                return;
            }

            var availableSpace = _userSpaceService.GetAvailableSpace();
            if (QuotaThresholdExceeded(availableSpace))
            {
                ShowQuotaThresholdExceededMessage(availableSpace);
            }
        }

        private bool QuotaThresholdExceeded(long availableSpace)
        {
            var threshold = _quotaThresholdProvider.QuotaThresholdInBytes;
            // Strictly below: with a 104,857,600-byte threshold, 104,857,599 bytes notifies while
            // exactly 104,857,600 does not.
            return availableSpace < threshold;
        }

        private void ShowQuotaThresholdExceededMessage(long availableSpace)
        {
            var availableSpaceFormatted = _byteConverter.GetFormattedStringFromBytes(availableSpace, 2);
            _uiNotificationService.ShowQuotaThresholdExceededMessage(availableSpaceFormatted);
        }
    }
}
