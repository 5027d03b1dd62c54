/*
 * Forwards every IBackgroundWorker member to one wrapped BackgroundWorker, including event
 * subscriptions, so handlers attach straight to the real worker and run as it raises them.
 */
using System.ComponentModel;

namespace Common.Adapter;

public class BackgroundWorkerAdapter : IBackgroundWorker
{
    private readonly BackgroundWorker _backgroundWorker;

    public BackgroundWorkerAdapter(BackgroundWorker backgroundWorker)
    {
        _backgroundWorker = backgroundWorker;
    }

    public void Dispose()
    {
        // Disposing the adapter disposes the wrapped worker as well.
        _backgroundWorker.Dispose();
        GC.SuppressFinalize(this);
    }

    public bool CancellationPending => _backgroundWorker.CancellationPending;
    public bool IsBusy => _backgroundWorker.IsBusy;

    public bool WorkerSupportsCancellation
    {
        get => _backgroundWorker.WorkerSupportsCancellation;
        set => _backgroundWorker.WorkerSupportsCancellation = value;
    }

    public bool WorkerReportsProgress
    {
        get => _backgroundWorker.WorkerReportsProgress;
        set => _backgroundWorker.WorkerReportsProgress = value;
    }

    public event DoWorkEventHandler DoWork
    {
        add => _backgroundWorker.DoWork += value;
        remove => _backgroundWorker.DoWork -= value;
    }

    public event RunWorkerCompletedEventHandler RunWorkerCompleted
    {
        add => _backgroundWorker.RunWorkerCompleted += value;
        remove => _backgroundWorker.RunWorkerCompleted -= value;
    }

    public void CancelAsync()
    {
        // Only sets CancellationPending, so the DoWork handler must poll it; the call throws
        // unless WorkerSupportsCancellation is true.
        _backgroundWorker.CancelAsync();
    }

    public void RunWorkerAsync()
    {
        // Throws if the worker is still busy with an earlier run.
        _backgroundWorker.RunWorkerAsync();
    }
}
