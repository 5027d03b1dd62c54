/*
 * Start and stop calls plus a handler with the sender and event-args shape, so it can be attached
 * to a matching session state event.
 */
namespace App.Core.Services
{
    public interface IRefreshSharesWorkerController
    {
        void StartRefreshSharesWorker();

        void StopRefreshSharesWorker();

        void OnSessionStateChangedStartStopOrIgnore(object sender, SessionStateChangedEventArgs sessionStateChangedEventArgs);
    }
}
