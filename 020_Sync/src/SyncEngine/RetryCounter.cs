/*
 * Holds one boolean: a single Increase blocks retries until Reset, and further Increase calls
 * change nothing.
 */
namespace Sync.SyncEngine
{
    public class RetryCounter : IRetryCounter
    {
        private bool _canRetry = true;

        public void Increase()
        {
            _canRetry = false;
        }

        public void Reset()
        {
            _canRetry = true;
        }

        public bool CanRetry()
        {
            return _canRetry;
        }
    }
}
