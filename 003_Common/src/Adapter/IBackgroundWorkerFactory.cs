/*
 * Declares a factory method that hands IBackgroundWorker instances to callers.
 */
namespace Common.Adapter
{
    public interface IBackgroundWorkerFactory
    {
        IBackgroundWorker NewBackgroundWorker();
    }
}
