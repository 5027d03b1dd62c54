using System;
using System.IO;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using App.Core.BackupAndRestore.ErrorHandling;
using Common.Adapter;
using Common.Enumerations;
using Common.Exceptions;
using Core.API;
using Core.Extensions;

namespace App.Core.BackupAndRestore;

public interface IBackupItemExecutor
{
    Task Execute(CancellationToken ct, BackupItem backupItem);
    Task CommitDeletes();
    void PrepareDeletion(BackupItem backupItem);
}
