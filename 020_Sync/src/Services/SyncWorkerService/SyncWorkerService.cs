/*
 * Carries out single sync operations for one member: remote and local deletes, creates through the
 * created handler, and metadata and child listings from the API. Per-member failures are recorded
 * in the sync error controller and returned as a Failed SyncOperationResult. Timeouts, lost
 * connections, insufficient storage and 404s are rethrown as ApiException or
 * RemoteDirectoryVanishedException instead. CheckNextLowerHierarchy applies the traversion rules
 * to the result of an operation to decide whether the walker descends into the member's children.
 */
using AutoMapper;
using Common.DB.Models;
using Common.Enumerations;
using Common.Exceptions;
using Common.Extensions;
using Common.Logging;
using Core.API;
using Core.MultifolderInterfaces;
using Core.Services;
using Core.Utils;
using Sync.MultifolderInterfaces;
using Sync.Persistence;
using Sync.SyncEngine;
using Sync.SyncTemplates.Plain;
using Sync.Synchronization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Sync.Services.SyncWorkerService;

public class SyncWorkerService(
    ILogger logger,
    IApiService apiService,
    ISyncDirInfoProvider dirInfoProvider,
    IL2RDeleteService l2RDeleteService,
    IR2LDeleteService r2LDeleteService,
    ISyncErrorController syncErrorController,
    IWebExceptionAnalyzer webExceptionAnalyzer,
    IHierarchyTraversionRules hierarchyTraversionRules,
    ICreatedHandler createdHandler,
    IApiServiceEventManager apiServiceEventManager,
    ISyncDataStore syncDataStore,
    IFileAndFolderTypeIdentifier fileAndFolderTypeIdentifier,
    IMultifolderFeatureSyncContext multifolderFeatureSyncContext,
    IContainerMovedMemory containerMovedMemory,
    IMapper mapper)
    : ISyncWorkerService
{
    private readonly IApiService _apiService = apiService;
    private readonly IApiServiceEventManager _apiServiceEventManager = apiServiceEventManager;
    private readonly ICreatedHandler _createdHandler = createdHandler;
    private readonly ISyncDirInfoProvider _dirInfoProvider = dirInfoProvider;
    private readonly IFileAndFolderTypeIdentifier _fileAndFolderTypeIdentifier = fileAndFolderTypeIdentifier;
    private readonly IHierarchyTraversionRules _hierarchyTraversionRules = hierarchyTraversionRules;
    private readonly IL2RDeleteService _l2RDeleteService = l2RDeleteService;
    private readonly ILogger _logger = logger;
    private readonly IMapper _mapper = mapper;
    private readonly IMultifolderFeatureSyncContext _multifolderFeatureSyncContext = multifolderFeatureSyncContext;
    private readonly IContainerMovedMemory _containerMovedMemory = containerMovedMemory;
    private readonly IR2LDeleteService _r2LDeleteService = r2LDeleteService;
    private readonly ISyncDataStore _syncDataStore = syncDataStore;
    private readonly ISyncErrorController _syncErrorController = syncErrorController;
    private readonly IWebExceptionAnalyzer _webExceptionAnalyzer = webExceptionAnalyzer;

    public LocalMember GetLocalMemberParent(long? parentId)
    {
        // A null parentId returns null without a store lookup; otherwise the result is whatever
        // FindLocalById returns.
        if (parentId == null)
        {
            return null;
        }

        var parentLocalMember = _syncDataStore.FindLocalById(parentId.Value);
        return parentLocalMember;
    }

    public void DeleteAllCloudMembersWithDeletionPendingFlagRecursively(CloudMember cloudMember)
    {
        _syncDataStore.DeleteAllCloudMembersWithDeletionPendingFlagRecursively(cloudMember);
    }

    public async Task<SyncOperationResult> L2RDeleteAction(ApiMember apiMember, CloudMember cloudMember)
    {
        try
        {
            var isTeamFolder = _fileAndFolderTypeIdentifier.IsTeamFolder(apiMember);

            // An unwritable member that is not a team folder is refused before any remote call and
            // recorded as Unwritable. Team folders go ahead even when not writable.
            switch (apiMember.Writable)
            {
                case false when !isTeamFolder:
                    _syncErrorController.AddByApiMember(OperationExecutionError.Unwritable, apiMember);
                    return GenerateServiceResultError();
            }

            // The container's name is recorded before the remote delete is attempted, so it stays
            // recorded even if the delete then fails.
            if (cloudMember.IsContainer())
            {
                _containerMovedMemory.Add(cloudMember.Name);
            }

            // The remote delete runs first. Only after it returns are the DeletionPending cloud
            // rows purged, starting from cloudMember.
            await _l2RDeleteService.Delete(apiMember);
            DeleteAllCloudMembersWithDeletionPendingFlagRecursively(cloudMember);
            // SkipRecursiveCallForChildren makes CanSyncChildren return false, so the children of
            // a deleted folder are not visited.
            return new SyncOperationResult
            {
                SkipRecursiveCallForChildren = true,
                IsMemberModified = true,
                OperationExecutionResult = OperationExecutionResult.Succeeded
            };
        }

        catch (WebException webException)
        {
            _syncErrorController.AddByApiMember(_webExceptionAnalyzer.ExtractOperationExecutionError(webException),
                apiMember);
            return GenerateServiceResultError();
        }
        catch (TimeoutException)
        {
            // A timeout is not a per-member failure: it is raised as ServiceNotAvailable and ends
            // the operation for the caller.
            _logger.Error(@"Timeout Exception. Service is not available");
            throw new ApiException
            {
                ApiError = ApiErrorState.ServiceNotAvailable
            };
        }
        catch (Exception exception)
        {
            // Any other exception, including one from the moved-container memory, is logged and
            // recorded as Unknown for this member.
            _logger.Error(@"L2RDeleteAction failed.", exception);
            _syncErrorController.AddByApiMember(OperationExecutionError.Unknown, apiMember);
            return GenerateServiceResultError();
        }
    }

    public async Task<SyncOperationResult> R2LCreateOperation(ApiMember apiMember, LocalMember parentLocalMember,
        CancellationToken ct)
    {
        return await _createdHandler.CreateOnFilesystem(apiMember, parentLocalMember, ct);
    }

    public async Task<SyncOperationResult> L2RCreateHandling(LocalMember parentLocalMember, LocalMember localMember,
        CancellationToken cancellationToken, string localMemberPath)
    {
        return await _createdHandler.L2RCreateOperation(parentLocalMember, localMember, cancellationToken,
            localMemberPath);
    }

    public SyncOperationResult R2LDeleteAction(LocalMember localMember, string localMemberPath)
    {
        try
        {
            // DeleteFailedException is caught first and logged as a warning. A sharing violation
            // is recorded as FileIsLocked without logging. Everything else is logged as an error.
            // All three give a Failed result.
            _r2LDeleteService.Delete(localMember, localMemberPath);
            return new SyncOperationResult
            {
                OperationExecutionResult = OperationExecutionResult.Succeeded, IsMemberModified = true
            };
        }
        catch (DeleteFailedException deleteFailedException)
        {
            _logger.Warn(@"R2LDelete failed.", deleteFailedException);
            _syncErrorController.AddByLocalMember(OperationExecutionError.Unknown, localMember);
            return GenerateServiceResultError();
        }
        catch (Exception exception)
        {
            if (exception.IsSharingViolation())
            {
                _syncErrorController.AddByLocalMember(OperationExecutionError.FileIsLocked, localMember);
                return GenerateServiceResultError();
            }

            _logger.Error(@"R2LDelete failed.", exception);
            _syncErrorController.AddByLocalMember(OperationExecutionError.Unknown, localMember);
            return GenerateServiceResultError();
        }
    }

    public async Task<ApiMember> GetApiRootMeta(string apiRootPath)
    {
        try
        {
            // Only a 404 is handled here; other exceptions reach the caller unchanged.
            var metadataResponse = await _apiService.ExecuteWithAccessTokenAsync(new GetMetadata(string.Empty, apiRootPath));
            _logger.Info($@" {nameof(GetApiRootMeta)} successful: {metadataResponse != null}");
            return _mapper.Map<ApiMember>(metadataResponse);
        }
        catch (WebException webException)
            when (_webExceptionAnalyzer.IsNotFound404(webException))
        {
            // If the multifolder context reports the connection to this root as lost, the caller
            // receives null instead of an exception.
            if (_multifolderFeatureSyncContext.IsConnectionLost(apiRootPath))
            {
                _logger.Warn(@"Connection lost to Root " + apiRootPath, webException);
                return null;
            }

            // Otherwise the 404 triggers a logout and is raised as NotFound.
            _apiServiceEventManager.RaiseLogout(@"Api responded Not Found (404): Alias changed");
            throw new ApiException { ApiError = ApiErrorState.NotFound };
        }
    }

    public async Task<IDictionary<string, ApiMember>> GetChildApiMembers(ApiMember apiMember)
    {
        try
        {
            // An unreadable member yields an empty dictionary without a remote call.
            if (!apiMember.Readable)
            {
                return new Dictionary<string, ApiMember>();
            }

            var dirInfoResponse = await _dirInfoProvider.GetDirInfoByPid(apiMember.Pid, false);
            // The dictionary is keyed by Pid; a duplicate Pid makes ToDictionary throw, and that
            // exception falls to the final catch.
            return _mapper.Map<List<ApiMember>>(dirInfoResponse.Members)
                .ToDictionary(m => m.Pid);
        }
        catch (InsufficientStorageException insufficientStorageException)
        {
            _logger.Error(@"WebException on GetDirInfo.", insufficientStorageException);
            throw new ApiException
            {
                ApiError = ApiErrorState.InsufficientStorage
            };
        }
        catch (WebException webException)
            when (_webExceptionAnalyzer.IsNotFound404(webException))
        {
            // A 404 is tested before the lost-connection filter, so a 404 always becomes
            // RemoteDirectoryVanishedException carrying the Pid and Name of the folder.
            throw new RemoteDirectoryVanishedException
            {
                Data =
                {
                    { @"Pid", apiMember.Pid },
                    { @"Name", apiMember.Name }
                }
            };
        }
        catch (WebException webException)
            when (_webExceptionAnalyzer.IsInternetConnectionLost(webException))
        {
            _logger.Error(@"WebException on GetDirInfo.", webException);
            throw new ApiException
            {
                ApiError = ApiErrorState.ServiceNotAvailable
            };
        }
        catch (TimeoutException)
        {
            _logger.Error(@"Timeout Exception. Service is not available");
            throw new ApiException
            {
                ApiError = ApiErrorState.ServiceNotAvailable
            };
        }
        catch (Exception exception)
        {
            // Any remaining exception gets the Pid attached and is rethrown with throw, which
            // keeps its original stack trace.
            exception.Data.Add(@"Pid", apiMember.Pid);
            throw;
        }
    }

    public bool CheckNextLowerHierarchy(ApiMember apiMember, CloudMember cloudMember, LocalMember localMember,
        SyncOperationResult result)
    {
        // The checks return in this order. If children cannot be synced, the answer is false. A
        // member out of sync gives true. An in-sync member with a null Luid gives false. An
        // in-sync member with a Luid gives true only when it has local children but no cloud
        // children.
        if (!_hierarchyTraversionRules.CanSyncChildren(apiMember, result))
        {
            return false;
        }

        if (!_hierarchyTraversionRules.MemberIsInSync(localMember, cloudMember, apiMember))
        {
            return true;
        }

        if (!ShouldCheckChildren(localMember))
        {
            return false;
        }

        return !_hierarchyTraversionRules.ChildMembersExistOnBothTables(localMember, cloudMember);
    }

    private static bool ShouldCheckChildren(LocalMember localMember) => localMember.Luid is not null;

    /// <summary>
    /// A fresh result each time, with only OperationExecutionResult set to Failed and
    /// IsMemberModified left at its default.
    /// </summary>
    private static SyncOperationResult GenerateServiceResultError() => new()
    {
        OperationExecutionResult = OperationExecutionResult.Failed
    };
}
