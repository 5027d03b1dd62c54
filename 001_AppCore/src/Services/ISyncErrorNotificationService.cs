/*
 * Decides whether a sync error notification shows the API path or the error item name. It also
 * splits an API path or a local path into a name and a parent path.
 */
using Common;
using Common.DB.Models;
using Common.Enumerations;
using Common.Infrastructure;

namespace App.Core.Services;

public interface ISyncErrorNotificationService
{
    bool ShouldUseApiPath(OperationExecutionError error);

    bool ShouldUseErrorItemName(OperationExecutionError error);

    FilesystemEntryInfo GetNameAndParentPathForApiPath(string apiPath);

    FilesystemEntryInfo GetNameAndParentPathForLocalPath(string localPath);
}
