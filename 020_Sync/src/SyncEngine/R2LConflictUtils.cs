/*
 * Holds helpers for remote-to-local conflict checks. One classifies a local path by its file
 * system attributes. The other tells whether a member sits directly under the local root of the
 * main sync while the current user has team folder sync on. Neither changes state.
 */
using Common.Adapter;
using Common.DB.Models;
using Core.Services;
using Sync.Persistence;
using Common.UserManagement;

namespace Sync.SyncEngine;

public class R2LConflictUtils : IR2LConflictUtils
{
	private readonly IFileInfoFactory _fileInfoFactory;
	private readonly IFileSystemEntryAnalyzer _fileSystemEntryAnalyzer;
	private readonly ISyncDataStore _syncDataStore;
	private readonly IUserCache _userCache;

	public R2LConflictUtils(IFileSystemEntryAnalyzer fileSystemEntryAnalyzer, IFileInfoFactory fileInfoFactory, ISyncDataStore syncDataStore, IUserCache userCache)
	{
		_fileSystemEntryAnalyzer = fileSystemEntryAnalyzer;
		_fileInfoFactory = fileInfoFactory;
		_syncDataStore = syncDataStore;
		_userCache = userCache;
	}

	public bool IsIgnoredLocalElement(string localPath)
	{
		IFileInfo localMemberFileInfo = _fileInfoFactory.NewFileInfo(localPath);
		IFileSystemEntryAnalysis localMemberFileSystemEntryAnalysis = _fileSystemEntryAnalyzer.Analyze(localMemberFileInfo);

		// Any one of hidden, system, temporary or file system link is enough to ignore the entry.
		return localMemberFileSystemEntryAnalysis.IsHidden || localMemberFileSystemEntryAnalysis.IsSystem || localMemberFileSystemEntryAnalysis.IsTemporary || localMemberFileSystemEntryAnalysis.IsFileSystemLink;
	}

	public bool IsTeamFolderConflict(IReadonlyLocalMember localMember)
	{
		// This and the next check return false early, so the local root is looked up only for a
		// main sync with team folder sync enabled.
		if (!_userCache.GetCurrentUser().IsTeamFolderSyncEnabled)
		{
			return false;
		}

		if (!_syncDataStore.IsMainSync)
		{
			return false;
		}

		long localRootId = _syncDataStore.GetLocalRoot().Id;

		// A member without a parent has a null ParentId, which never equals a long, so it yields
		// false.
		return localRootId == localMember.ParentId;
	}
}
