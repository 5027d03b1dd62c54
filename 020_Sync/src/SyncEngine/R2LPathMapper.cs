/*
 * Maps a server member to a local path. Crypt members are placed by name under the local path of
 * their parent, which is found by ParentPid in the data store. All other members go through the
 * plain path mapper that the factory picks on each call. Any failure is rethrown as a
 * PathMappingException carrying the server path and the R2L direction.
 */
using System;
using System.IO;
using Common.DB.Models;
using Core.Extensions;
using Sync.Services;
using Sync.Persistence;

namespace Sync.SyncEngine;
public class R2LPathMapper : IR2LPathMapper
{
    private readonly ILocalPathService _localPathService;
    private readonly IR2LPlainPathMapperFactory _r2LPlainPathMapperFactory;
    private readonly ISyncDataStore _syncDataStore;

    public R2LPathMapper(ISyncDataStore syncDataStore, ILocalPathService localPathService, IR2LPlainPathMapperFactory r2LPlainPathMapperFactory)
    {
        _syncDataStore = syncDataStore;
        _localPathService = localPathService;
        _r2LPlainPathMapperFactory = r2LPlainPathMapperFactory;
    }

    public string Map(ApiMember apiMember)
    {
        try
        {
            if (apiMember.IsCryptMember())
                return MapUsingParentAndPlainName(apiMember, apiMember.LocalName);

            return MapPlainPath(apiMember.Path);
        }
        catch (Exception e)
        {
            // The inner exception is kept, so an ArgumentException from the parent check surfaces
            // wrapped.
            throw new PathMappingException(apiMember.Path, null, PathMappingException.MappingDirection.R2L, e);
        }
    }

    private string MapPlainPath(string apiMemberPath)
    {
        return _r2LPlainPathMapperFactory.GetR2LPlainPathMapper().ToLocalPath(apiMemberPath);
    }

    private string MapUsingParentAndPlainName(ApiMember apiMember, string plainName)
    {
        LocalMember parentLocalMember = _syncDataStore.FindLocalByPid(apiMember.ParentPid);
        return CombineWithinParent(_localPathService.GetLocalPath(parentLocalMember), plainName);
    }

    /// <summary>
    /// Unlike the root checks in the plain mappers, the result must lie strictly below the parent.
    /// Names such as "", "." or ".." resolve to the parent or above and throw, while "a.txt" under
    /// "C:\Sync\f" gives "C:\Sync\f\a.txt".
    /// </summary>
    private static string CombineWithinParent(string parentPath, string plainName)
    {
        string combined = Path.Combine(parentPath, plainName);
        string fullParent = Path.GetFullPath(string.IsNullOrEmpty(parentPath) ? "." : parentPath);
        string fullPath = Path.GetFullPath(string.IsNullOrEmpty(combined) ? "." : combined);
        string parentPrefix = Path.EndsInDirectorySeparator(fullParent) ? fullParent : fullParent + Path.DirectorySeparatorChar;

        if (!fullPath.StartsWith(parentPrefix, StringComparison.OrdinalIgnoreCase))
            throw new ArgumentException("Member name resolves outside its parent folder.", nameof(plainName));

        return combined;
    }
}
