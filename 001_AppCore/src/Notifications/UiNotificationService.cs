/*
 * Offers one method per user-facing notification. Each builds a ShowNotificationData with
 * ShowNotificationDataBuilder, adds body arguments where the message needs values, and hands the
 * result to SendInternal. SendInternal queues the send on the task adapter and returns at once, so
 * callers never wait for delivery. Only the sync-error path keeps state: it remembers the last
 * error notification sent and skips an equal one until ClearLastCachedNotification resets it.
 */
using Common.Adapter;
using Common.Extensions;
using Hub.Common.MessageData;

namespace App.Core.Notifications
{
	public class UiNotificationService : IUiNotificationService
	{
		/// <summary>
		/// Runs the async send so the synchronous Show methods need not await it.
		/// </summary>
		private readonly ITask _task;
		private readonly ISyncErrorNotificationBuilder _syncErrorNotificationBuilder;
		/// <summary>
		/// Does the actual delivery; this class only builds the data and schedules the send.
		/// </summary>
		private readonly INotificationCache _notificationCache;

		/// <summary>
		/// Last notification sent by ShowSyncIdleWithErrors. When it is null, the next one is sent
		/// whatever its content.
		/// </summary>
		private ShowNotificationData _lastSentErrorNotification;

		public UiNotificationService(ITask task, ISyncErrorNotificationBuilder syncErrorNotificationBuilder, INotificationCache notificationCache)
		{
			_task = task;
			_syncErrorNotificationBuilder = syncErrorNotificationBuilder;
			_notificationCache = notificationCache;
		}

		public void ShowNoUserKeyUiNotification()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationSynchronizationStart).Build();
			SendInternal(data);
		}

		public void ShowRestoreCompletedUiNotification(string backupName, string restoreFolder)
		{
			// The restore folder is passed through Ellipsis with 10 before it becomes a body
			// argument; the backup name is sent as given.
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationRestoreCompleted)
				.AddBodyArg("backupName", backupName)
				.AddBodyArg("restoreFolder", restoreFolder.Ellipsis(10))
				.Build();
			SendInternal(data);
		}

		public void ShowRestoreCompletedWithErrorsUiNotification(string backupName)
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationRestoreCompletedWithError)
				.AddBodyArg("backupName", backupName).Build();
			SendInternal(data);
		}

		/// <summary>
		/// folderName is sent without shortening, unlike the restore folder.
		/// </summary>
		public void ShowBrokenMultifolderConnection(string folderName)
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationBrokenMultifolderConnection)
				.AddBodyArg("folderName", folderName).Build();
			SendInternal(data);
		}

		public void ShowMultipleBrokenMultifolderConnections(int count)
		{
			// Added without asCount, so the count appears only in the JSON body and BodyCount
			// stays null. The same holds for ShowRemovedMultifoldersDuringInitalSync.
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationMultipleBrokenMultifolderConnections)
				.AddBodyArg("count", count).Build();
			SendInternal(data);
		}

		public void ClearLastCachedNotification()
		{
			// called after sync finished, otherwise sending a notification with errors that existed before sync
			// would not send a ui notification again
			_lastSentErrorNotification = null;
		}
		
		public void ShowRemovedMultifoldersDuringInitalSync(int deletedFolders)
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationMultifoldersWereDeleted)
				.AddBodyArg("count", deletedFolders).Build();
			SendInternal(data);
		}

		/// <summary>
		/// Methods built like this one, with no body arguments, send just the id; their JSON body
		/// is an empty object.
		/// </summary>
		public void ShowBackupCompletedWithErrorsUiNotification()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationBackupCompletedWithErrors)
				.Build();
			SendInternal(data);
		}

		public void ShowInsufficientCloudStorageUiNotification()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationInsufficientCloudStorage)
				.Build();
			SendInternal(data);
		}

		public void ShowFailedToAddMountingPoint()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationFailedToAddMountingPoint)
				.Build();
			SendInternal(data);
		}

		public void ShowWebsocketConnectionError()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationWebsocketConnectionError)
				.Build();
			SendInternal(data);
		}

		public void ShowOnDemandError()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationOnDemandError)
				.Build();
			SendInternal(data);
		}

		public void ShowNotEnoughSpace()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationNotEnoughSpace)
				.Build();
			SendInternal(data);
		}

		public void ShowNoInternetConnection()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationNoInternetConnection)
				.Build();
			SendInternal(data);
		}

		public void ShowApiNotAvailable()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationApiNotAvailable)
				.Build();
			SendInternal(data);
		}

		public void ShowFailedLogin()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationFailedLogin)
				.Build();
			SendInternal(data);
		}

		public void ShowInsufficientCloudStorageOnInitialize()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationInsufficientCloudStorageOnInit)
				.Build();
			SendInternal(data);
		}

		public void ShowReMapNetworkDrivesFailed()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationWarningReMapNetworkDrivesFailed)
				.Build();
			SendInternal(data);
		}

		public void ShowQuotaThresholdExceededMessage(string availableSpace)
		{
			// availableSpace arrives as a preformatted string and is forwarded unchanged.
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationQuotaThresholdExceeded)
				.AddBodyArg("availableSpace", availableSpace)
				.Build();
			SendInternal(data);
		}

		public void ShowCannotDeleteTeamFolderLocally()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationCannotDeleteTeamFolderLocally)
				.Build();
			SendInternal(data);
		}

		public void ShowSslUntrustedError()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationFailedServerCommunicationSslUntrusted)
				.Build();
			SendInternal(data);
		}

		public void ShowSettingsConfigDeletionSuccess()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationSettingReceivedSettingConfigDeletion)
				.Build();
			SendInternal(data);
		}

		public void ShowSettingsConfigUpdateSuccess()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationSettingReceivedSettingConfigUpdate)
				.Build();
			SendInternal(data);
		}

		public void ShowSettingsConfigSaveSuccess()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationSettingReceivedSettingConfigSave)
				.Build();
			SendInternal(data);
		}

		public void ShowRemapInvalidPassword()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationRemapInvalidPassword)
				.Build();
			SendInternal(data);
		}

		public void ShowSyncIdleWithErrors()
		{
			// The notification is rebuilt from the current error list on each call, so the check
			// below compares results, not calls.
			var data = _syncErrorNotificationBuilder.BuildSyncErrorNotification();

			// don't send the same notifications repeatedly
			if (_lastSentErrorNotification != null && data.Equals(_lastSentErrorNotification))
			{
				// Returning before the assignment keeps the stored notification as it was. A run
				// of identical results is therefore sent once, until the content changes or the
				// cache is cleared.
				return;
			}

			// Stored before sending, so the next comparison uses what was last handed to
			// SendInternal, even if the queued send later fails.
			_lastSentErrorNotification = data;
			SendInternal(data);
		}

		public void ShowMustNotDeleteSyncFolder()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationMustNotDeleteSyncFolder)
				.Build();
			SendInternal(data);
		}

		public void ShowMissingRequiredFolder()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationMissingRequiredFolder)
				.Build();
			SendInternal(data);
		}

		public void ShowWebDavAutomaticRetryFailed()
		{
			var data = new ShowNotificationDataBuilder(NotificationId.NotificationWebDavAutomaticRetryFailed)
				.Build();
			SendInternal(data);
		}

		/// <summary>
		/// Fire-and-forget: the task returned by Run is discarded. Any failure inside
		/// SendNotification is not seen by the caller of a Show method, and several sends may be in
		/// flight at once.
		/// </summary>
		private void SendInternal(ShowNotificationData data)
		{
			// pretty messy since using WinFileSystem within an async task 
			// in a non-async method like this is prone to deadlocks otherwise
			_task.Run(async () => { await _notificationCache.SendNotification(data); });
		}
	}
}
