using Microsoft.Win32;

namespace Common.Adapter;

// Forwards to Microsoft.Win32.SystemEvents. Other systems send no power-mode events, so there a
// handler is kept by no one and never called.
public class SystemEventsAdapter : ISystemEvents
{
    public event PowerModeChangedEventHandler PowerModeChanged
    {
        add { if (OperatingSystem.IsWindows()) SystemEvents.PowerModeChanged += value; }
        remove { if (OperatingSystem.IsWindows()) SystemEvents.PowerModeChanged -= value; }
    }
}
