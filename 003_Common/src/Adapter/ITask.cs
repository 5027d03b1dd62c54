/*
 * Wraps Task static helpers so delays, background runs, waiting for the first finished task and
 * completed results go through an instance. Delay accepts milliseconds or a TimeSpan, each
 * optionally cancellable.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Common.Adapter
{
    public interface ITask
    {
        Task Delay(int milliseconds);
        Task Delay(System.TimeSpan dueTime);
        Task Delay(int dueTime, CancellationToken cancellationToken);
        Task Delay(System.TimeSpan dueTime, CancellationToken cancellationToken);
        Task Run(System.Func<Task> action);
        Task<T> Run<T>(System.Func<Task<T>> action);
        Task Run(System.Action action);
        Task<Task> WhenAny(params Task[] tasks);
        Task<TResult> FromResult<TResult>(TResult result);
    }
}
