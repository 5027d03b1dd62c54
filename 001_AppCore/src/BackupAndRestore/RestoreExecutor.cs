/*
 * Runs a restore by handing each item not yet restored to the strategy the factory picks for it,
 * one after another, with the current restore path. Totals are reported before the first item, and
 * each download byte event adds to the restore progress and reports it again.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore;

public class RestoreExecutor : IRestoreExecutor
{
    private readonly ICurrentRestoreSettings _currentRestoreSettings;
    private readonly IRestoreProgress _restoreProgress;
    private readonly IRestoreStrategyFactory _restoreStrategyFactory;

    public RestoreExecutor(ICurrentRestoreSettings currentRestoreSettings, IRestoreProgress restoreProgress,
        IRestoreDownloadProgress restoreDownloadProgress, IRestoreStrategyFactory restoreStrategyFactory)
    {
        _currentRestoreSettings = currentRestoreSettings;
        _restoreProgress = restoreProgress;
        _restoreStrategyFactory = restoreStrategyFactory;
        // Only the event subscription is kept; the download progress object itself is not stored.
        restoreDownloadProgress.ProgressChanged += ProgressChanged;
    }

    public async Task Execute(CancellationToken ct)
    {
        ReportInitialProgress();
        // Items already marked restored are skipped, so a rerun continues with the rest.
        foreach (var item in _currentRestoreSettings.RestoreItems.Where(i => !i.IsRestored))
        {
            await _restoreStrategyFactory.GetRestoreStrategy(item).Restore(ct, item,
                _currentRestoreSettings.CurrentRestorePath);
        }
    }

    private void ProgressChanged(object sender, int downloadedBytes)
    {
        _restoreProgress.AddByteProgress(downloadedBytes);
        ReportProgress();
    }

    private void ReportInitialProgress()
    {
        _restoreProgress.SetTotalBytes(_currentRestoreSettings.TotalRestoreSize);
        _restoreProgress.SetTotalFiles(_currentRestoreSettings.TotalRestoreCount);
        ReportProgress();
    }

    private void ReportProgress()
    {
        _restoreProgress.Report();
    }
}
