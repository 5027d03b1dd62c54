/*
 * Shows new marketing messages to a user who accepted them. ShowMessages checks the cached user's
 * choice, fetches the filtered list through the parser service, and passes it on only if it is not
 * empty. ShowNotifications sends each message whose display window covers the current time. It
 * records the message id in the repository so the message is not sent again.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using App.Core.HubCommunication;
using Common.DB.Models;
using Common.Logging;
using Common.UserManagement;
using Core.DB;

namespace App.Core.Services
{
    public class MarketingMessageService : IMarketingMessageService
    {
        private readonly ILogger _logger;
        private readonly IMarketingMessageParserService _marketingMessageParserService;
        private readonly IMarketingMessageRepository _marketingMessageRepository;
        private readonly IAppToUiCommunicator _communicator;
        private readonly IUserCache _userCache;

        public MarketingMessageService
        (
            ILogger logger,
            IMarketingMessageParserService marketingMessageParserService,
            IMarketingMessageRepository marketingMessageRepository,
            IAppToUiCommunicator communicator,
            IUserCache userCache
        )
        {
            _logger = logger;
            _marketingMessageParserService = marketingMessageParserService;
            _marketingMessageRepository = marketingMessageRepository;
            _communicator = communicator;
            _userCache = userCache;
        }

        public async Task ShowMessages()
        {
            var user = _userCache.GetCurrentUser();

            // Unless the user accepted marketing messages, nothing is fetched.
            if(!user.ShowMarketingMessages.IsAccepted())
            {
                return;
            }

            var notifications = await GetNotifications();
            if (notifications != null && notifications.Any())
            {
                ShowNotifications(notifications);
            }
        }

        private async Task<System.Collections.Generic.List<Models.MarketingMessage>> GetNotifications()
        {
            try
            {
                // Any failure further down the chain, including malformed XML attributes, ends
                // here as a logged error and a null result.
                return await _marketingMessageParserService.GetMessageList();
            }
            catch (Exception e)
            {
                _logger.Error("Can't get notifications: {0}!", e.Message);
            }
            return null;
        }

        private void ShowNotifications(System.Collections.Generic.IEnumerable<Models.MarketingMessage> notifications)
        {
            // A message qualifies when now lies within both bounds or when both bounds are
            // missing. If only one bound is set, the lifted comparison against null is false, so
            // that message is never shown.
            foreach (var notification in notifications.Where(x => ((x.DisplayFrom <= DateTime.Now && x.DisplayTo >= DateTime.Now) || (x.DisplayFrom == null && x.DisplayTo == null))))
            {
                try
                {
                    // A message already seen is skipped, and the loop goes on with the next one.
                    if (_marketingMessageRepository.HasMarketingMessageWithId(notification.Id))
                    {
                        continue;
                    }

                    // Sending comes before the insert. If sending throws, no record is written and
                    // the message is tried again on the next run.
                    _communicator.SendMarketingMessage(notification);

                    _marketingMessageRepository.Insert(new Notification
                    {
                        NotificationId = notification.Id
                    });
                }
                catch (Exception e)
                {
                    // Errors are handled per message, so one failure doesn't stop the rest.
                    _logger.Error("Error while trying to show notification!", e);
                }
            }
        }
    }
}
