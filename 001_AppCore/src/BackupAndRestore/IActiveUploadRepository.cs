using System;
using System.IO;
using Common.Adapter;
using Common.Logging;
using Common.Services.AppService;
using Common.UserManagement;

namespace App.Core.BackupAndRestore
{
    public interface IActiveUploadRepository
    {
        void Save(BackupItem backupItem);
        bool TryLoad();
        BackupItem Item { get; }
        void Delete();
    }
}
