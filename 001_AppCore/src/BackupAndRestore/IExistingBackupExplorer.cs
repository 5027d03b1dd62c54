using Core.BackupAndRestore;
using App.Core.BackupAndRestore.Downloading;
using Common.Extensions;
using Common.Logging;
using Common.UserManagement;
using Core.API;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore;

public interface IExistingBackupExplorer
{
    Task<IList<Backup>> GetExistingBackups(CancellationToken token);
}
