/*
 * Gathers the restore item lists a restore needs from a backup. Media goes to the OS-specific
 * provider chosen per backup, and calendars and contacts go to their own providers.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
    public class RestoreSetupHelper : IRestoreSetupHelper
    {
        private readonly IRestoreItemListProviderStrategyFactory _restoreItemListProviderStrategyFactory;
        private readonly ICalendarRestoreItemListProvider _calendarRestoreItemListProvider;
        private readonly IContactRestoreItemListProvider _contactRestoreItemListProvider;

        public RestoreSetupHelper(IRestoreItemListProviderStrategyFactory restoreItemListProviderStrategyFactory, ICalendarRestoreItemListProvider calendarRestoreItemListProvider, IContactRestoreItemListProvider contactRestoreItemListProvider)
        {
            _restoreItemListProviderStrategyFactory = restoreItemListProviderStrategyFactory;
            _calendarRestoreItemListProvider = calendarRestoreItemListProvider;
            _contactRestoreItemListProvider = contactRestoreItemListProvider;
        }

        public async Task<List<RestoreItem>> GetMediaItems(Backup backup, MediaType mediaType, CancellationToken ct)
        {
            // The provider is chosen on every call, so an unsupported OsFamily throws
            // ArgumentException inside this async method, and the exception surfaces through the
            // returned task.
            return await _restoreItemListProviderStrategyFactory.GetRestoreItemListProviderStrategy(backup).GetMediaItems(backup.Id, mediaType, ct);
        }

        public async Task<List<RestoreItem>> GetCalendars(Backup backup, CancellationToken ct)
        {
            return await _calendarRestoreItemListProvider.GetCalendars(backup, ct);
        }

        public Task<List<RestoreItem>> GetContacts(Backup backup, CancellationToken ct)
        {
            // Returns the provider's task directly without awaiting, so its result and exceptions
            // pass through unchanged.
            return _contactRestoreItemListProvider.GetContacts(backup ,ct);
        }
    }
}
