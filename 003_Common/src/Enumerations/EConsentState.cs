/*
 * Consent answer; Unset is 0, so a fresh value means no answer.
 */
namespace Common.Enumerations
{
    public enum EConsentState
    {
        Unset = 0,
        Accepted = 1,
        Denied = 2
    }
}
