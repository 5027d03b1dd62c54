/*
 * Decides whether a local element that an R2L pass would delete was instead moved locally under
 * another parent. HandleMissedL2RMove compares the local parent's Pid with the cloud member's
 * ParentPid. It then asks the API for the element's current metadata, and hands a SyncPassWorkItem
 * to the nhash/pid service when the element still exists remotely. The result is true to skip the
 * R2L deletion and false to let it go on.
 */
using AutoMapper;
using Core.API;
using Core.Services;
using Common.DB.Models;
using Sync.Persistence;
using Sync.Services.SyncWorkerService;
using Sync.Synchronization;
using System.Net;
using System.Threading.Tasks;

namespace Sync.Services
{
    public class L2RMissedElementMover : IL2RMissedElementMover
    {
        private readonly IApiService _apiService;
        private readonly IMapper _mapper;
        private readonly INhashPidService _nhashPidService;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncWorkerService _syncWorkerService;
        private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;

        public L2RMissedElementMover(INhashPidService nhashPidService, IApiService apiService, IMapper mapper, ISyncDataStore syncDataStore, ISyncWorkerService syncWorkerService, IWebExceptionAnalyzer webExceptionAnalyzer)
        {
            _nhashPidService = nhashPidService;
            _apiService = apiService;
            _mapper = mapper;
            _syncDataStore = syncDataStore;
            _syncWorkerService = syncWorkerService;
            _webExceptionAnalyzer = webExceptionAnalyzer;
        }

        /// <summary>
        /// No stored parent or cloud member gives false, and so does a local parent Pid equal to
        /// the cloud ParentPid. A metadata 404 gives false. A 403 gives true with no further work.
        /// Otherwise the parent change is handed on and true is returned. Other WebExceptions
        /// propagate to the caller.
        /// </summary>
        public async Task<bool> HandleMissedL2RMove(LocalMember localMember)
        {
            LocalMember parent = GetLocalParent(localMember);
            CloudMember cloudMember = GetCloudMember(localMember);

            // Example: a local parent Pid "P2" against a cloud ParentPid "P1" counts as a move.
            // Equal Pids, including both null, do not.
            if (!IsL2RMove(parent, cloudMember))
            {
                return ContinueR2LDeletion();
            }

            ApiMember apiMember;
            try
            {
                apiMember = await GetApiMember(localMember);
                if (MemberDoesNotExistRemotely(apiMember))
                {
                    return ContinueR2LDeletion();
                }
            }
            catch (WebException ex) when (_webExceptionAnalyzer.IsForbidden403(ex))
            {
                // A 403 on the metadata request still skips the deletion, without handing on the
                // parent change.
                return SkipR2LDeletion();
            }

            SyncPassWorkItem workItem = CreateWorkItem(localMember, parent, cloudMember, apiMember);
            // This is awaited before returning, so a failure here propagates instead of skipping
            // the deletion.
            await _nhashPidService.HandleChangedParentPidAndNhash(workItem, parent);

            return SkipR2LDeletion();
        }

        private static bool SkipR2LDeletion() { return true; }

        private static bool MemberDoesNotExistRemotely(ApiMember apiMember) { return apiMember == null; }

        private static bool ContinueR2LDeletion() { return false; }

        private static bool IsL2RMove(LocalMember parent, CloudMember cloudMember)
        {
            if (cloudMember == null || parent == null)
            {
                return false;
            }
            return ParentChanged(parent, cloudMember);
        }

        private static bool ParentChanged(LocalMember parent, CloudMember cloudMember) { return parent.Pid != cloudMember.ParentPid; }

        private static SyncPassWorkItem CreateWorkItem(LocalMember localMember, LocalMember parentLocalMember, CloudMember cloudMember, ApiMember apiMember)
        {
            return new SyncPassWorkItem
            {
                LocalMember = localMember,
                CloudMember = cloudMember,
                ApiMember = apiMember,
                ParentLocalMember = parentLocalMember
            };
        }

        private LocalMember GetLocalParent(LocalMember localMember)
        {
            // The parent is resolved by the local ParentId; a null result makes IsL2RMove false.
            return _syncWorkerService.GetLocalMemberParent(localMember.ParentId);
        }

        private CloudMember GetCloudMember(LocalMember localMember)
        {
            // Without a Pid there is no cloud record to look up, and the resulting null makes
            // IsL2RMove false.
            if (localMember.Pid == null)
            {
                return null;
            }
            return _syncDataStore.FindCloudByPid(localMember.Pid);
        }

        private async Task<ApiMember> GetApiMember(LocalMember localMember)
        {
            GetMetadata request = new GetMetadata(localMember.Pid, "");

            try
            {
                GetMetadataResponse response = await _apiService.ExecuteWithAccessTokenAsync<GetMetadataResponse>(request);

                return _mapper.Map<ApiMember>(response);
            }
            catch (WebException ex) when (_webExceptionAnalyzer.IsNotFound404(ex))
            {
                // A 404 becomes null, which HandleMissedL2RMove reads as the element no longer
                // existing remotely. Other web errors are not caught here.
                return null;
            }
        }
    }
}
