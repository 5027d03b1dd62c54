using Core.Sync;

namespace Sync.Services;

/// <summary>
/// Collects sync errors and reports them to the user.
/// </summary>
public interface ISyncErrorsHelper
{
    /// <summary>
    /// Filters the initial sync results to only contain errors, that occured while syncing
    /// NOTE: It should be called ONLY ONCE during initial sync
    /// NOTE: all non initial sync errors should only be added at the places, where
    /// the error really occurs/might occur
    /// </summary>
    /// <param name="serviceResults"></param>
    void FilterAndReport(List<FileSystemInfoConverterResult> serviceResults);

    /// <summary>
    /// Reports the local members whose sync failed.
    /// </summary>
    void ReportFailedLocalMembers();
}
