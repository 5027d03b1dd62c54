/*
 * Wraps a mutex with acquire and release calls; callers pair WaitOne with ReleaseMutex.
 */
using Common.Infrastructure;

namespace Common.Adapter
{
    [NoIocRegistrationRequired]
    public interface IMutex
    {
        void WaitOne();

        void ReleaseMutex();
    }

    public interface IMutexFactory
    {
        IMutex CreateMutex();
    }
}
