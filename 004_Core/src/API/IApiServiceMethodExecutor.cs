/*
 * Runs an API method object and yields its typed result, taking a timeout for the call in
 * milliseconds.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Common;
using Common.Exceptions;
using Common.IoC;
using SuperSocket.ClientEngine;

namespace Core.API
{
    public interface IApiServiceMethodExecutor
    {
        Task<T> ExecuteWithTimeout<T>(BaseMethod<T> method, int timeoutAfterInMilliseconds);
    }
}
