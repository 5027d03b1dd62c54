/*
 * Declares a timer that raises ReconnectionTimerElapsed with System.Timers elapsed arguments. It
 * has a settable int delay and start, stop, pause and resume controls.
 */
using System.Timers;

namespace Core.Services
{
    public delegate void ReconnectionTimerElapsedHandler(object sender, ElapsedEventArgs elapsedEventArgs);

    public interface IReconnectionTimer
    {
        event ReconnectionTimerElapsedHandler ReconnectionTimerElapsed;

        int TimerDelay { get; set; }

        void StartReconnectionTimer();

        void StopReconnectionTimer();

        void PauseReconnectionTimer();

        void ResumeReconnectionTimer();
    }
}
