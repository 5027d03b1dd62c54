/*
 * Reads and stores the current user's two consent choices, statistics and marketing messages, for
 * the hub's consent messages. Both methods start from the cached current user. SetConsent turns
 * each flag into an Accepted or Denied state and writes the user back through the database
 * service. GetConsent turns those states back into flags.
 */
using Common.UserManagement;
using App.Core.Services;
using Hub.Common.MessageData;
using Common.Enumerations;

namespace App.Core.HubCommunication.Consent;

public class ConsentManager : IConsentManager
{
    private readonly IUserCache _userCache;
    private readonly IUserFromDatabaseService _userFromDatabaseService;

    public ConsentManager(IUserCache userCache, IUserFromDatabaseService userFromDatabaseService)
    {
        _userCache = userCache;
        _userFromDatabaseService = userFromDatabaseService;
    }

    /// <summary>
    /// With no current user the request is dropped, and nothing is cached or written. Each flag
    /// maps to exactly one state, so false becomes Denied rather than leaving any earlier state in
    /// place.
    /// </summary>
    public void SetConsent(ConsentData consentData)
    {
        var user = _userCache.GetCurrentUser();
        if (user == null)
        {
            return;
        }

        user.SendUserStatistics = consentData.SendUserStatistics ? EConsentState.Accepted : EConsentState.Denied;
        user.ShowMarketingMessages = consentData.SendMarketingMessages ? EConsentState.Accepted : EConsentState.Denied;

        _userFromDatabaseService.UpdateDbUser(user);
    }

    public ConsentData GetConsent()
    {
        var user = _userCache.GetCurrentUser();
        // Both flags start false, so the answer reads as "no consent" when there is no user. A
        // flag becomes true only where IsAccepted reports the stored state as accepted.
        var consentData = new ConsentData {SendMarketingMessages = false, SendUserStatistics = false};
        if (user != null)
        {
            consentData.SendUserStatistics = user.SendUserStatistics.IsAccepted();
            consentData.SendMarketingMessages = user.ShowMarketingMessages.IsAccepted();
        }
        return consentData;
    }
}
