using System;
using System.ComponentModel;

namespace Common.Adapter
{
    /// <summary>
    /// Instances are created through IBackgroundWorkerFactory, not resolved directly.
    /// </summary>
    [Infrastructure.NoIocRegistrationRequired]
    public interface IBackgroundWorker : IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether the application has requested 
        /// cancellation of a background operation.
        /// </summary>
        bool CancellationPending { get; }

        /// <summary>
        /// Gets a value indicating whether the System.ComponentModel.BackgroundWorker is running
        /// an asynchronous operation.
        /// </summary>
        bool IsBusy { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the System.ComponentModel.BackgroundWorker
        /// supports asynchronous cancellation.
        /// </summary>
        bool WorkerSupportsCancellation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the System.ComponentModel.BackgroundWorker supports
        /// reporting progress updates.
        /// </summary>
        bool WorkerReportsProgress { get; set; }

        /// <summary>
        /// Occurs when System.ComponentModel.BackgroundWorker.RunWorkerAsync is called.
        /// </summary>
        event DoWorkEventHandler DoWork;

        /// <summary>
        /// Occurs when the background operation has completed, has been canceled, or has
        /// raised an exception.
        /// </summary>
        event RunWorkerCompletedEventHandler RunWorkerCompleted;

        /// <summary>
        /// Requests cancellation of a pending background operation.
        /// </summary>
        void CancelAsync();

        /// <summary>
        /// Starts execution of a background operation.
        /// </summary>
        void RunWorkerAsync();
    }
}
