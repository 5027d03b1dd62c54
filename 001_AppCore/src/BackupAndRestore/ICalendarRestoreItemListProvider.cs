/*
 * Lists a backup's calendars as restore items, asynchronously and cancellable by token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore;

public interface ICalendarRestoreItemListProvider
{
    Task<List<RestoreItem>> GetCalendars(Backup backup, CancellationToken ct);
}
