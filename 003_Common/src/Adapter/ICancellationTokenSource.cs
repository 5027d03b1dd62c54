using System;
using System.Threading;

namespace Common.Adapter
{
    /// <summary>
    /// Instances come from ICancellationTokenSourceFactory; the caller disposes them.
    /// </summary>
    [Infrastructure.NoIocRegistrationRequired]
    public interface ICancellationTokenSource : IDisposable
    {
        // Indicates whether cancellation has been requested on this source's CancellationToken
        bool IsCancellationRequested { get; }

        // Communicates a request for cancellation.
        void Cancel();

        // The token, governed by this source, to supply to cooperating asynchronous code, threads etc.
        CancellationToken Token { get; }
    }
}
