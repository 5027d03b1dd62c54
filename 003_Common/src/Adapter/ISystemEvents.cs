using Common.Infrastructure;
using Microsoft.Win32;

namespace Common.Adapter
{
    /// <summary>
    /// System events class. Wrapping this allows us to test code that would otherwise be untestable in unit tests.
    /// </summary>
    [NoIocRegistrationRequired]
    public interface ISystemEvents
    {
        /// <summary>
        /// Handlers on this static system event are held until removed, so subscribers must
        /// unsubscribe.
        /// </summary>
        event PowerModeChangedEventHandler PowerModeChanged;        
    }
}
