/*
 * Runs an API call and waits for it for at most a given time, logging the time spent waiting under
 * "ApiTime".
 */
using System;
using System.Threading.Tasks;
using Common.Adapter;
using Core.Logging;

namespace Core.API;

public class ApiServiceMethodExecutor : IApiServiceMethodExecutor
{
    private readonly ITask _task;
    private readonly IPerformanceLogger _performanceLogger;

    public ApiServiceMethodExecutor(ITask task, IPerformanceLogger performanceLogger)
    {
        _task = task;
        _performanceLogger = performanceLogger;
    }

    public Task<T> ExecuteWithTimeout<T>(BaseMethod<T> method, int timeoutAfterInMilliseconds)
    {
        // ExecuteAsync starts the request before the timer exists, so the delay only bounds the
        // wait that follows.
        var apiMethodTask = method.ExecuteAsync();
        return ExecuteWithTimeout(apiMethodTask, timeoutAfterInMilliseconds);
    }

    public async Task<T> ExecuteWithTimeout<T>(Task<T> task, int timeoutAfterInMilliseconds)
    {
        _performanceLogger.StartMeasuring("ApiTime");
        // WhenAny finishes when the call or the delay finishes first; it never throws for a
        // faulted call.
        await _task.WhenAny(new Task[] { task, _task.Delay(timeoutAfterInMilliseconds) });
        _performanceLogger.StopMeasuring("ApiTime");

        // On timeout only the wait ends; nothing here cancels the API task.
        if (!task.IsCompleted)
        {
            throw new TimeoutException($"Timeout hit ({timeoutAfterInMilliseconds}ms).");
        }

        // Awaiting the finished task returns its result or rethrows its exception.
        return await task;
    }
}
