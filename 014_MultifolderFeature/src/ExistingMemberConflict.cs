/*
 * Decides whether a folder about to become a multifolder clashes with a same-named member of the
 * current user's remote home directory, and whether that member is already tied to a local folder.
 * FindConflict reads the remote root listing through TryGetRootInfo and matches the folder's name
 * against member names. For a match it asks the sync side, via IsAliasUnchecked, whether a local
 * member exists for the member's Pid.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using App.Core.IPC;
using AutoMapper;
using Common.Adapter;
using Common.DB.Models;
using Common.Logging;
using Common.UserManagement;
using Core.API;
using Core.IPC;
using MultifolderFeature.Exceptions;

namespace MultifolderFeature
{
    public class ExistingMemberConflict : IExistingMemberConflict
    {
        private readonly ISyncDirInfoProvider _dirInfoProvider;
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;
        private readonly IUserCache _userCache;
        private readonly IMapper _mapper;
        private readonly IPath _path;
        private readonly ILogger _logger;

        public ExistingMemberConflict(ISyncDirInfoProvider dirInfoProvider, IUserCache userCache, IMapper mapper,
            IPath path, ILogger logger, IAppToSyncCommunicator appToSyncCommunicator)
        {
            _dirInfoProvider = dirInfoProvider;
            _userCache = userCache;
            _mapper = mapper;
            _path = path;
            _logger = logger;
            _appToSyncCommunicator = appToSyncCommunicator;
        }

        public async Task<MultifolderAddConflictResult> FindConflict(string folderPath)
        {
            // The bool result is not checked, and user is passed on to TryGetRootInfo as is.
            _userCache.TryGetCurrentUser(out var user);

            GetDirInfoResponse remoteRootInfo = await TryGetRootInfo(user);

            // An empty root cannot hold a same-named member, so the name lookup is skipped.
            if (remoteRootInfo.MemberCount == 0)
            {
                return MultifolderAddConflictResult.NoConflict;
            }

            var apiName = _path.GetFileName(folderPath);
            // string.Equals here is ordinal and case-sensitive, and only the first matching member
            // is used.
            var apiMemberInfo = remoteRootInfo.Members.FirstOrDefault(m => m.Name.Equals(apiName));

            if (apiMemberInfo == null)
            {
                return MultifolderAddConflictResult.NoConflict;
            }

            var apiMember = _mapper.Map<ApiMember>(apiMemberInfo);

            // IsAliasUnchecked is true when the sync side knows no local member for this Pid, and
            // localMember is then null and not used.
            if (IsAliasUnchecked(apiMember.Pid, out LocalMember localMember))
            {
                return MultifolderAddConflictResult.ConflictWithoutLocalFolder(apiMember);
            }

            var localPath = _appToSyncCommunicator.GetLocalPathByLocalMemberId(localMember.Id);

            return MultifolderAddConflictResult.ConflictWithLocalFolder(apiMember, localPath);
        }

        private bool IsAliasUnchecked(string pid, out LocalMember localMember)
        {
            localMember = _appToSyncCommunicator.GetLocalMemberByPid(pid).LocalMember;

            return localMember == null;
        }

        private async Task<GetDirInfoResponse> TryGetRootInfo(InMemoryUser user)
        {
            try
            {
                return await _dirInfoProvider.GetDirInfoByPath(user.Home, true);
            }
            catch (Exception ex)
            {
                _logger.Warn("Could not get root info", ex);
                // Any lookup error is logged and then reaches callers only as
                // MultifolderAddFailure.
                throw new MultifolderAddFailure();
            }
        }
    }
}
