/*
 * Record struct pairing a tracking-enabled flag with a user tracking id, so two values with the
 * same pair compare equal.
 */
namespace Hub.Common.MessageData
{
    public record struct InitTrackingData(
        bool TrackingEnabled,
        string UserTrackingId);
}
