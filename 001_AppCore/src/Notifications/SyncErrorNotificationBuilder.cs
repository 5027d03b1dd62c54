/*
 * Chooses the sync-error notification variant from the errors the sync side reports. The first id
 * suffix names the error type when all errors share one, and is Unknown otherwise. A second suffix
 * says Single or Multiple. fatalErrorCount goes into the body in every case.
 */
using System.Linq;
using Core.Sync;
using App.Core.IPC;
using Common.Enumerations;
using Hub.Common.MessageData;

namespace App.Core.Notifications;

public class SyncErrorNotificationBuilder : ISyncErrorNotificationBuilder
{
    private readonly IAppToSyncCommunicator _appToSyncCommunicator;

    public SyncErrorNotificationBuilder(
        IAppToSyncCommunicator appToSyncCommunicator
        )
    {
        _appToSyncCommunicator = appToSyncCommunicator;
    }

    public ShowNotificationData BuildSyncErrorNotification()
    {
        var syncErrors = _appToSyncCommunicator.GetErrorsToNotify();
        var count = syncErrors.Count;

        var builder = new ShowNotificationDataBuilder(NotificationId.NotificationSyncIdleWithErrors)
            .AddBodyArg("fatalErrorCount", count);

        // No values, use default message.
        if (count == 0)
        {
            // An empty list still produces a notification, with suffixes Unknown and Single and a
            // count of 0.
            return builder
                .AddIdExtension(OperationExecutionError.Unknown)
                .AddIdExtension(SyncErrorNotificationMultiplicity.Single)
                .Build();
        }
        
        var groupByOperationError = syncErrors.GroupBy(e => e.Error).ToList();

        // Multiple distinct group of errors, use generic message.
        if (groupByOperationError.Count() > 1)
        {
            return builder
                .AddIdExtension(OperationExecutionError.Unknown)
                .AddIdExtension(SyncErrorNotificationMultiplicity.Multiple)
                .Build();
        }

        // only one error type
        var error = syncErrors.First().Error;
        // Three errors all of type X give the id NotificationSyncIdleWithErrors_X_Multiple with
        // fatalErrorCount 3; a single such error gives the suffix _X_Single.
        return builder
            .AddIdExtension(error)
            .AddIdExtension(count > 1
                ? SyncErrorNotificationMultiplicity.Multiple
                : SyncErrorNotificationMultiplicity.Single)
            .Build();
    }
}
