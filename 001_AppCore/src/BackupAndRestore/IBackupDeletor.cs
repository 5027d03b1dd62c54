using System;
using System.Net;
using System.Threading.Tasks;
using Core.API;
using Core.Services;

namespace App.Core.BackupAndRestore
{
    public interface IBackupDeletor
    {
        Task DeleteBackup(Backup backup);
    }
}
