/*
 * Wraps an injected timer so callers can start, pause, resume and stop it, and passes each tick on
 * through ReconnectionTimerElapsed. All four operations take the same lock and check Enabled
 * first. The tick handler is attached on start and detached only on stop, so a pause followed by a
 * resume keeps it attached.
 */
using Common.Adapter;
using ITimer = Common.Adapter.ITimer;

namespace Core.Services
{
    public class ReconnectionTimer : IReconnectionTimer
    {
        private readonly ITimer _timer;
        private readonly object _timerLock = new object();
        public event ReconnectionTimerElapsedHandler ReconnectionTimerElapsed;
        public int TimerDelay { get; set; }

        public ReconnectionTimer(ITimer timer)
        {
            _timer = timer;
        }

        public void StartReconnectionTimer()
        {
            lock (_timerLock)
            {
                if (!_timer.Enabled)
                {
                    // Starts with TimerDelay, which must be set beforehand. The handler is
                    // attached in the same locked step, so a later stop can detach it.
                    _timer.Start(TimerDelay);
                    _timer.Elapsed += TimerOnElapsed;
                }     
            }
        }

        public void StopReconnectionTimer()
        {
            lock (_timerLock)
            {
                if (_timer.Enabled)
                {
                    _timer.Stop();
                }

                // Detached also when a pause stopped the timer already, so the next start attaches
                // the one handler again.
                _timer.Elapsed -= TimerOnElapsed;
            }
        }

        public void PauseReconnectionTimer()
        {
            lock (_timerLock)
            {
                if (_timer.Enabled)
                {
                    _timer.Stop();
                }
            }
        }

        public void ResumeReconnectionTimer()
        {
            lock (_timerLock)
            {
                if (!_timer.Enabled)
                {
                    // Restarts through the no-argument Start and attaches no handler, so this
                    // relies on an earlier StartReconnectionTimer.
                    _timer.Start();
                }
            }
}

        private void TimerOnElapsed(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
        {
            // The timer's own sender and event args are passed on unchanged.
            ReconnectionTimerElapsed?.Invoke(sender, elapsedEventArgs);
        }
    }
}
