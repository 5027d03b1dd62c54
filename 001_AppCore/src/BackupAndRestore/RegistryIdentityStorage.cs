/*
 * Stores this device's backup id in a per-user registry key, creating the key and a new GUID id on
 * first use so later calls return the same value.
 */
using Common.Adapter;
using Common.Services.AppService;
using Common.Services.RegistryService;
using Microsoft.Win32;

namespace App.Core.BackupAndRestore;

public class RegistryIdentityStorage : IIdentityStorage
{
    public const string BackupIdKeyName = "BackupId";

    private readonly IAppService _appService;
    private readonly IRegistryService _registryService;
    private readonly IGuid _guid;

    public RegistryIdentityStorage(IAppService appService, IRegistryService registryService, IGuid guid)
    {
        _appService = appService;
        _registryService = registryService;
        _guid = guid;
    }

    public string GetBackupId()
    {
        var key = _registryService.OpenOrCreateHkcuSubKey(_appService.BackupIdRegistrySubKeyPath, true);
        var backupId = (string)key.GetValue(BackupIdKeyName);
        // A missing value means no id yet; the new GUID is written back before it is returned.
        if (backupId == null)
        {
            backupId = _guid.NewGuid().ToString();
            key.SetValue(BackupIdKeyName, backupId, RegistryValueKind.String);
        }

        return backupId;
    }
}
