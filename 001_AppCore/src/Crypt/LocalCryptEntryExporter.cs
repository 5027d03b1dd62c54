/*
 * Copies every locally present crypt entry into a target folder and keeps its folder layout. For
 * each entry it asks the sync process for the entry's local path and maps that path into the
 * target. It then copies a file, creating the file's parent folders first, or creates a folder.
 * Percent done is reported after each entry. Entries that are neither file nor folder are skipped
 * but still count toward progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Core.IPC;
using Common.Adapter;
using Common.DB.Models;
using Core.MultifolderInterfaces;
using Core.Sync;
namespace App.Core.Crypt;
public class LocalCryptEntryExporter : ILocalCryptEntryExporter
{
    public IProgress<int> Progress { private get; set; }
    private readonly ILocalCryptExportPath _localCryptExportPath;
    private readonly ILocalCryptEntryProvider _localCryptEntryProvider;
    private readonly ISyncFolder _syncFolder;
    private readonly IPath _path;
    private readonly IFile _file;
    private readonly IDirectory _directory;
    private readonly IAppToSyncCommunicator _appToSyncCommunicator;
    private readonly IMultifolderFeatureContext _multifolderFeatureContext;
    public LocalCryptEntryExporter(ILocalCryptEntryProvider localCryptEntryProvider, ILocalCryptExportPath localCryptExportPath, 
        IPath path, IFile file, IDirectory directory, IAppToSyncCommunicator appToSyncCommunicator, ISyncFolder syncFolder,
        IMultifolderFeatureContext  multifolderFeatureContext)
    {
        _localCryptExportPath = localCryptExportPath;
        _path = path;
        _file = file;
        _directory = directory;
        _localCryptEntryProvider = localCryptEntryProvider;
        _appToSyncCommunicator = appToSyncCommunicator;
        _syncFolder = syncFolder;
        _multifolderFeatureContext = multifolderFeatureContext;
    }
    public void ExportContainerTo(string targetLocation)
    {
        // Read into a list once, so the count used for progress matches the entries being copied.
        var localMembers = _localCryptEntryProvider.GetLocalCryptEntries().ToList();
        for (var index = 0; index < localMembers.Count; index++)
        {
            var localMember = localMembers[index];
            CopyFileSystemEntry(localMember, targetLocation);
            Progress?.Report(CalculateProgress(index, localMembers));
        }
    }

    private static int CalculateProgress(int index, IEnumerable<IReadonlyLocalMember> containerFileSystemEntries)
    {
        // Percent of entries handled so far, e.g. the 2nd of 4 gives 100 * 2 / 4 = 50.
        return 100 * (index + 1) / containerFileSystemEntries.Count();
    }

    private string ToDestinationPath(string sourcePath, string targetLocation)
    {
        // The multifolder context decides first; a null or empty answer falls back to a path
        // relative to the sync folder.
        var destinationPath = _multifolderFeatureContext.GetCryptExportPath(sourcePath, targetLocation);
        if(!string.IsNullOrEmpty(destinationPath))
        {
            return destinationPath;
        }

        var localPathRelativeToSyncFolder = _localCryptExportPath.GetRelativePath(_syncFolder.SyncFolderPath, sourcePath);
        // An empty relative path, as for a source that does not start with the sync folder path,
        // falls back to the bare file name placed under the target.
        if (string.IsNullOrEmpty(localPathRelativeToSyncFolder))
        {
            localPathRelativeToSyncFolder = _path.GetFileName(sourcePath);
        }
        return _localCryptExportPath.Combine(targetLocation, localPathRelativeToSyncFolder);
    }

    private void CopyFileSystemEntry(IReadonlyLocalMember localMember, string targetLocation)
    {
        var localPath = _appToSyncCommunicator.GetLocalPathByLocalMemberId(localMember.Id);
        var destinationPath = ToDestinationPath(localPath, targetLocation);

        if (localMember.IsFile)
        {
            CopyFile(destinationPath, localPath);
            return;
        }

        if (localMember.IsFolder)
        {
            CopyFolder(destinationPath);
        }
    }

    private void CopyFolder(string destinationPath)
    {
        _directory.CreateDirectory(destinationPath);
    }

    private void CopyFile(string destinationPath, string sourcePath)
    {
        // Parent folders are created first, so a file copies even if its folder entry has not been
        // handled yet.
        var destinationFolder = _path.GetDirectoryName(destinationPath);
        if (destinationFolder != null)
        {
            _directory.CreateDirectory(destinationFolder);
        }

        _file.Copy(sourcePath, destinationPath);
    }
}
