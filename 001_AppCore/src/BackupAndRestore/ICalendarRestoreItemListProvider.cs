using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Core.BackupAndRestore.Calendars.Common;
using App.Core.BackupAndRestore.Downloading;
using App.Core.BackupAndRestore.ICal.Generator;

namespace App.Core.BackupAndRestore;

public interface ICalendarRestoreItemListProvider
{
    Task<List<RestoreItem>> GetCalendars(Backup backup, CancellationToken ct);
}
