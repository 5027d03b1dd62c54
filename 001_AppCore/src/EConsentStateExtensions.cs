using Common.Enumerations;

namespace App.Core
{
    public static class EConsentStateExtensions
    {
        public static bool IsAccepted(this EConsentState consentState) => consentState == EConsentState.Accepted;

        /// <summary>
        /// True once the user has answered, either way.
        /// </summary>
        public static bool IsSet(this EConsentState consentState) => consentState != EConsentState.Unset;
    }
}
