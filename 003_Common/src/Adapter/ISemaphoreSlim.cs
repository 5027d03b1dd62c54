/*
 * Wraps a semaphore with blocking and asynchronous waits plus release; disposal frees it.
 */
using System;
using System.Threading.Tasks;
using Common.Infrastructure;

namespace Common.Adapter
{
    [NoIocRegistrationRequired]
    public interface ISemaphoreSlim : IDisposable
    {
        void Wait();
        void Release();
        Task WaitAsync();
    }
}
