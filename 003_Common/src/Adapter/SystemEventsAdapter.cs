using Microsoft.Win32;

namespace Common.Adapter;

// Forwards to Microsoft.Win32.SystemEvents, which raises its events only on Windows.
public class SystemEventsAdapter : ISystemEvents
{
    public event PowerModeChangedEventHandler PowerModeChanged
    {
        add => SystemEvents.PowerModeChanged += value;
        remove => SystemEvents.PowerModeChanged -= value;
    }
}
