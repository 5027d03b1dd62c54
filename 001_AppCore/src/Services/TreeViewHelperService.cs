
/*
 * Fetches folder listings from the sync directory provider and maps them to API members for a tree
 * view. Metadata is attached to each member through a strategy picked for that member.
 */
using AutoMapper;

using Common.DB.Models;
using Common.UserManagement;

using Core.API;
using Core.Services;

using Crypt;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Core.Services;

public class TreeViewHelperService(
	ISyncDirInfoProvider dirInfoProvider,
	IUserCache userCache,
	IMapper mapper,
	IAppStrategyFactory appStrategyFactory
) : ITreeViewHelperService
{
	private readonly ISyncDirInfoProvider _dirInfoProvider = dirInfoProvider;
	private readonly IUserCache _userCache = userCache;
	private readonly IMapper _mapper = mapper;
	private readonly IAppStrategyFactory _appStrategyFactory = appStrategyFactory;

	public async Task<ApiMember> GetRootApiMember()
	{
		// With no cached user, the root path falls back to an empty string and is still passed to
		// the provider.
		string rootPath = _userCache.GetCurrentUser()?.CurrentApiSyncRootPath ?? string.Empty;
		GetDirInfoResponse root = await _dirInfoProvider.GetDirInfoByPath(rootPath);
		return _mapper.Map<ApiMember>(root);
	}

	public async Task<IEnumerable<ApiMember>> GetFolderApiMembersByParentPid(string pid, ContentKey plainParentKey)
	{
		GetDirInfoResponse folderInfo = await _dirInfoProvider.GetDirInfoByPid(pid);

		List<ApiMember> folderApiMembers = _mapper.Map<List<ApiMember>>(folderInfo.Members);

		foreach (ApiMember folderApiMember in folderApiMembers)
		{
			// Strategies are awaited one member at a time, in list order, and each gets the
			// parent's plain content key.
			var metadataApiStrategy = _appStrategyFactory.GetAttachMetadataStrategy(folderApiMember);
			await metadataApiStrategy.Attach(folderApiMember, plainParentKey);
		}

		return folderApiMembers;
	}
}
