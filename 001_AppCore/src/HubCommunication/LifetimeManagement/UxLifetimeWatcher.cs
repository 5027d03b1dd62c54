/*
 * A watchdog that detects when the UI has gone silent. BeginWatching stamps the current time and
 * starts a repeating timer. Each call to UxCalled pushes that timestamp forward. On every tick,
 * more time since the last call than the interval raises OnUxDied once and stops the timer.
 */
using Common.Adapter;
using System;
using System.Timers;
using ITimer = Common.Adapter.ITimer;

namespace App.Core.HubCommunication.LifetimeManagement
{
    public class UxLifetimeWatcher : IUxLifetimeWatcher
    {
        private readonly ITimer _watchTimer;
        private readonly IDateTimeFactory _dateTimeFactoryFactory;
        private IDateTime _lastReceivedUxCall;
        /// <summary>
        /// Stays int.MaxValue until BeginWatching sets it.
        /// </summary>
        private int _intervalInMs = int.MaxValue;

        public UxLifetimeWatcher(ITimer watchTimer, IDateTimeFactory dateTimeFactory)
        {
            _watchTimer = watchTimer;
            _dateTimeFactoryFactory = dateTimeFactory;
        }

        public event EventHandler? OnUxDied;

        public void BeginWatching(int intervalTimeMs)
        {
            _intervalInMs = intervalTimeMs;
            UxCalled();
            // The old handler is detached first so a running timer does not end up with two
            // handlers.
            if (_watchTimer.Enabled == true)
            {
                _watchTimer.Elapsed -= CheckForUxLastCalled;
            }

            _watchTimer.Elapsed += CheckForUxLastCalled;
            _watchTimer.Start(intervalTimeMs, true);
        }

        private void CheckForUxLastCalled(object? sender, ElapsedEventArgs e)
        {
            // With a 5000 ms interval, a last call 6000 ms ago raises the event, while exactly
            // 5000 ms returns without raising it.
            if ((_dateTimeFactoryFactory.Now.Instance - _lastReceivedUxCall.Instance).TotalMilliseconds <= _intervalInMs)
                return;

            OnUxDied?.Invoke(this, EventArgs.Empty);
            // Watching stops after a single report. BeginWatching must be called again to resume.
            StopWatching();
        }
        
        public void StopWatching()
        {
            _watchTimer.Elapsed -= CheckForUxLastCalled;
            _watchTimer.Stop();
        }
        
        public void UxCalled()
        {
            _lastReceivedUxCall = _dateTimeFactoryFactory.Now;
        }
    }
}
