/*
 * Maps a local path to an API path by finding the local member and its sync root in the data store
 * and handing them to an IApiPath built by the API path factory. One overload looks the member up
 * by the Luid the file service reports for the path; the other takes the member directly.
 */
using Common.DB.Models;
using System;
using Sync.Services;
using Sync.Persistence;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

public class L2RPathMapper : IL2RPathMapper
{
    private readonly IApiPathFactory _apiPathFactory;
    private readonly IFileService _fileService;
    private readonly ISyncDataStore _syncDataStore;

    public L2RPathMapper(IFileService fileService, ISyncDataStore syncDataStore, IApiPathFactory apiPathFactory)
    {
        _fileService = fileService;
        _syncDataStore = syncDataStore;
        _apiPathFactory = apiPathFactory;
    }

    public string Map(string localPath)
    {
        GuardNull(localPath);

        // Both a missing Luid and a Luid with no stored member end in a PathMappingException that
        // carries the local path and the L2R direction.
        string luid = TryGetLuid(localPath);
        LocalMemberWithRootPath info = _syncDataStore.FindLocalMemberWithRootInfo(luid);
        if (info.LocalMember == null)
            throw new PathMappingException(null, localPath, PathMappingException.MappingDirection.L2R, "Could not get LocalMember for local path.");

        return _apiPathFactory.CreateApiPath(info).ToPath(localPath);
    }

    public string Map(string localPath, IReadonlyLocalMember localMember)
    {
        LocalMemberWithRootPath info = _syncDataStore.FindLocalMemberWithRootInfo(localMember.Luid);
        // When the store has no entry, the given member is used with the current sync folder as
        // its root. The as cast leaves LocalMember null if the given object is not a LocalMember.
        if (info.LocalMember == null)
            info = new LocalMemberWithRootPath
            {
                LocalMember = localMember as LocalMember,
                RootPath = _syncDataStore.SyncFolder.SyncFolderPath
            };

        return _apiPathFactory.CreateApiPath(info).ToPath(localPath);
    }

    private static void GuardNull(string localPath)
    {
        if (localPath == null)
            throw new ArgumentNullException(nameof(localPath));
    }

    private string TryGetLuid(string localPath)
    {
        string luid = _fileService.GetLuid(localPath);
        if (luid == null)
            throw new PathMappingException(null, localPath, PathMappingException.MappingDirection.L2R, "Could not get Luid for local path.");

        return luid;
    }
}
