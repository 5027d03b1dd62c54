/*
 * Answers the UI's request for the backup folder tree. It reloads the backup settings, builds the
 * tree from them and sends it as a FileTree message. Load is awaited before LoadNodes so that
 * HasConfiguredBackup and the saved paths reflect the freshly read settings.
 */
using App.Core.BackupAndRestore;
using App.Core.HubCommunication.SignalRBoilerplate;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Backup;

public class LoadBackupFileTreeAction : IHubAction
{
    private readonly IBackupSettingsJson _backupSettingsJson;
    private readonly IBackupFileTreeViewBuilder _treeViewBuilder;

    public LoadBackupFileTreeAction(IBackupSettingsJson backupSettingsJson, IBackupFileTreeViewBuilder treeViewBuilder)
    {
        _backupSettingsJson = backupSettingsJson;
        _treeViewBuilder = treeViewBuilder;
    }

    public async Task Execute(HubActionChannel channel)
    {
        await _backupSettingsJson.Load();

        var fileTreeData = new BackupFileTreeData
        {
            Nodes = LoadNodes()
        };

        await channel.Send(HubMessageNames.App2Ui.FileTree, fileTreeData);
    }

    private List<BackupTreeNode> LoadNodes()
    {
        // Without a configured backup, only the drive roots are sent, all unchecked. Otherwise the
        // saved root paths and file paths decide which folders are checked or mixed.
        if (!_backupSettingsJson.HasConfiguredBackup)
        {
            return LoadFileTreeForNotConfiguredBackup();
        }
        else
        {
            return LoadFileTreeForConfiguredBackup();
        }
    }

    private List<BackupTreeNode> LoadFileTreeForNotConfiguredBackup()
    {
        return _treeViewBuilder.BuildRootTrees();
    }

    private List<BackupTreeNode> LoadFileTreeForConfiguredBackup()
    {
        return _treeViewBuilder.BuildTrees(_backupSettingsJson.BackupRootpaths, _backupSettingsJson.BackupFilepaths);
    }
}
