/*
 * Forwards Task.Delay, Task.Run, Task.WhenAny and Task.FromResult behind ITask, returning the
 * framework tasks unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Adapter;

public class TaskAdapter : ITask
{
    public Task Delay(int milliseconds) => Task.Delay(milliseconds);

    public Task Delay(TimeSpan dueTime) => Task.Delay(dueTime);

    public Task Delay(int dueTime, CancellationToken cancellationToken) => Task.Delay(dueTime, cancellationToken);

    public Task Delay(TimeSpan dueTime, CancellationToken cancellationToken) => Task.Delay(dueTime, cancellationToken);

    /// <summary>
    /// Runs the delegate on the thread pool and unwraps its task, so the result completes when the
    /// asynchronous work does, not when the delegate returns it.
    /// </summary>
    public Task Run(Func<Task> action) => Task.Run(action);

    public Task<T> Run<T>(Func<Task<T>> action) => Task.Run(action);

    public Task Run(Action action) => Task.Run(action);

    public Task<Task> WhenAny(params Task[] tasks) => Task.WhenAny(tasks);

    public Task<TResult> FromResult<TResult>(TResult result) => Task.FromResult(result);
}
