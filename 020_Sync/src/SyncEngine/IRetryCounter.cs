namespace Sync.SyncEngine
{
    /// <summary>
    /// A retry counter, that can be increased and reset.
    /// <code><see cref="CanRetry"/></code> informs about whether an operation is allowed to retry again.
    /// </summary>
    public interface IRetryCounter
    {
        /// <summary>
        /// Increases the retry counter
        /// </summary>
        void Increase();

        /// <summary>
        /// Clears the count, so retries are allowed again.
        /// </summary>
        void Reset();

        /// <summary>
        /// Informs whether an operation is allowed to retry or not
        /// </summary>
        /// <returns>True: operation is allowed to retry. False: operation is not allowed to retry</returns>
        bool CanRetry();
    }
}
