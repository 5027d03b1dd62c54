/*
 * StopAsync returns a TaskCompletionSource<bool>, so callers await its Task property; IsRunning is
 * read-only.
 */
namespace App.Core.Services
{
    public interface IRefreshSharesWorker
    {
        public void Start();

        public TaskCompletionSource<bool> StopAsync();

        public bool IsRunning { get; }
    }
}
