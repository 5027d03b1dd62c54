/*
 * Sends storage usage figures to the UI, and sends them again whenever the user-space service
 * reports a change in its zone-info update status. Execute stores the channel, re-subscribes the
 * handler and sends a first snapshot. Each later event sends a fresh snapshot through the most
 * recently stored channel. The snapshot falls back to ShowDefault while an update runs, when no
 * user is logged in, or when total or available space is invalid.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Core.BackupAndRestore;
using App.Core.HubCommunication.Backup;
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.Services;
using Common.UserManagement;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Storage
{
	public class StorageDataAction : IHubAction
	{
		private readonly IUserSpaceService _userSpaceService;
		private readonly IUserCache _userCache;
		private readonly IExistingBackupExplorer _existingBackupExplorer;
		private readonly IBackupDataMapper _backupDataMapper;
		private HubActionChannel _channel;

		public StorageDataAction(IUserSpaceService userSpaceService, IUserCache userCache, IExistingBackupExplorer existingBackupExplorer, IBackupDataMapper backupDataMapper)
		{
			_userSpaceService = userSpaceService;
			_userCache = userCache;
			_existingBackupExplorer = existingBackupExplorer;
			_backupDataMapper = backupDataMapper;
		}

		public async Task Execute(HubActionChannel channel)
		{
			// Later events read this field, so a second Execute sends all further updates to the
			// newer channel.
			_channel = channel;

			// Unsubscribe from potential earlier event handler instances before subscribing again.
			// That way exactly one active event handler will always persist.
			_userSpaceService.ZoneInfoUpdateStatusChanged -= UserSpaceServiceOnZoneInfoUpdateStatusChanged;
			_userSpaceService.ZoneInfoUpdateStatusChanged += UserSpaceServiceOnZoneInfoUpdateStatusChanged;

			await channel.Send(HubMessageNames.App2Ui.SendStorageData, await GenerateStorageData(false));
		}

		private static bool IsStorageDataValid(IUserSpaceService userSpaceService)
		{
			return userSpaceService.HasValidTotalSpace() && userSpaceService.HasValidAvailableSpace();
		}

		private static bool IsUserLoggedIn(Common.UserManagement.InMemoryUser inMemoryUser)
		{
			return inMemoryUser != null && inMemoryUser.IsLoggedIn;
		}

		/// <summary>
		/// Declared async void because event handlers return void, so the code raising the event
		/// does not wait for the send.
		/// </summary>
		private async void UserSpaceServiceOnZoneInfoUpdateStatusChanged(object sender, ZoneInfoUpdateEventArgs zoneInfoUpdateEventArgs)
		{
			await _channel.Send(HubMessageNames.App2Ui.SendStorageData, await GenerateStorageData(zoneInfoUpdateEventArgs.IsUpdating));
		}

		private async Task<StorageData> GenerateStorageData(bool isUpdating)
		{
			if (isUpdating || !IsUserLoggedIn(_userCache.GetCurrentUser()) || !IsStorageDataValid(_userSpaceService))
			{
				return new StorageData { ShowDefault = true };
			}
			// A token created with false is never cancelled, so the backup listing always runs to
			// completion.
			var backups = await _existingBackupExplorer.GetExistingBackups(new CancellationToken(false));
			var backupSizes = backups.Select(b => _backupDataMapper.AccumulateSizes(b));
			// Backup sizes are summed from a seed of 0L, so no backups gives 0, and backups of 2
			// GB and 3 GB give 5 GB.
			var deviceBackupsSize = backupSizes.Aggregate(0L, (fullSize, backupSize) => fullSize + backupSize);
			return new StorageData
			{
				UsedStorageInByte = _userSpaceService.GetTotalSpace() - _userSpaceService.GetAvailableSpace(),
				UsedBySnapshotsInByte = _userSpaceService.GetSpaceUsedBySnapshots(),
				UsedByDeviceBackupsInByte = deviceBackupsSize,
				MaxStorageInByte = _userSpaceService.GetTotalSpace()
			};
		}
	}
}
