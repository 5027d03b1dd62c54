/*
 * Wraps a manual-reset event with a state query, untimed and timed waits, Set and Dispose.
 */
using Common.Infrastructure;

namespace Common.Adapter
{
    [NoIocRegistrationRequired]
    public interface IManualResetEventSlim
    {
        bool IsSet { get; }
        void Wait();
        bool Wait(int millisecondsTimeout);
        void Set();
        void Dispose();
    }
}
