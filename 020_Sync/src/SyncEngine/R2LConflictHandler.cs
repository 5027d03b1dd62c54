using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Common.Adapter;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Enumerations;
using Common.Logging;
using Core.Crypt;
using Sync.Persistence;
using Sync.Services;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

/// <summary>
/// Resolves clashes between a remote item about to be created or moved locally and a local sibling
/// whose name differs only by case or diacritics. Methods return true to continue the
/// remote-to-local use case and false to skip it.
/// </summary>
public class R2LConflictHandler : IR2LConflictHandler
{
	private readonly IConflictSolver _conflictSolver;
	private readonly ICryptMemberAnalyzer _cryptMemberAnalyzer;
	private readonly IDirectory _directory;
	private readonly IFile _file;
	private readonly IFileComparer _fileComparer;
	private readonly ILogger _logger;
	private readonly IMapper _mapper;
	private readonly IMemberStatusService _memberStatusService;
	private readonly IR2LConflictUtils _r2LConflictUtils;
	private readonly IRemoteToLocalService _remoteToLocalService;
	private readonly ISyncDataStore _syncDataStore;
	private readonly ISyncErrorController _syncErrorController;

	public R2LConflictHandler(IConflictSolver conflictSolver, IFile file, IDirectory directory, ICryptMemberAnalyzer cryptMemberAnalyzer, ISyncErrorController syncErrorController, IR2LConflictUtils r2LConflictUtils, ILogger logger, IRemoteToLocalService remoteToLocalService, IFileComparer fileComparer, IMemberStatusService memberStatusService, ISyncDataStore syncDataStore, IMapper mapper)
	{
		_conflictSolver = conflictSolver;
		_file = file;
		_directory = directory;
		_cryptMemberAnalyzer = cryptMemberAnalyzer;
		_syncErrorController = syncErrorController;
		_r2LConflictUtils = r2LConflictUtils;
		_logger = logger;
		_remoteToLocalService = remoteToLocalService;
		_fileComparer = fileComparer;
		_memberStatusService = memberStatusService;
		_syncDataStore = syncDataStore;
		_mapper = mapper;
	}

	public async Task<bool> HandleR2LCreateFile(long newParentLocalMemberId, ApiMember apiMember, CancellationToken cancellationToken)
	{
		// The lookup runs outside the try so the catch can report the error against the same
		// conflicting member.
		LocalMember caseInsensitiveConflictingLocalMember = GetCaseInsensitiveConflictingLocalMember(newParentLocalMemberId, apiMember);

		try
		{
			return await HandleR2LCreateFileInternal(caseInsensitiveConflictingLocalMember, apiMember, cancellationToken);
		}
		catch (ConflictSolvingException e)
		{
			_logger.Info($"R2LCreate: Failed to resolve conflict before creating file: {e.Message}");
			_syncErrorController.AddByLocalMember(OperationExecutionError.UnresolvableConflict, caseInsensitiveConflictingLocalMember);
			// A failed file conflict only skips this file, unlike folders, which throw so their
			// children are skipped too.
			return SkipActualUseCase();
		}
	}

	public async Task<bool> HandleR2LCreateFolder(long newParentLocalMemberId, ApiMember apiMember)
	{
		LocalMember caseInsensitiveConflictingLocalMember = GetCaseInsensitiveConflictingLocalMember(newParentLocalMemberId, apiMember);
		try
		{
			return await HandleR2LCreateFolderInternal(apiMember, caseInsensitiveConflictingLocalMember);
		}
		catch (ConflictSolvingException e)
		{
			_logger.Info($"R2LCreate: Failed to resolve conflict before creating folder: {e.Message}");
			_syncErrorController.AddByLocalMember(OperationExecutionError.UnresolvableConflict, caseInsensitiveConflictingLocalMember);
			// Throwing skips the folder together with its children.
			throw new SkipMemberException("Skipping R2LCreate folder");
		}
	}

	public void HandleR2LRenameMove(long newParentLocalMemberId, ApiMember apiMember)
	{
		LocalMember caseInsensitiveConflictingLocalMember = GetCaseInsensitiveConflictingLocalMember(newParentLocalMemberId, apiMember);

		if (HasNoConflictByLocalMember(caseInsensitiveConflictingLocalMember))
		{
			// No tracked sibling and nothing on disk means the path is free.
			if (!PathExistsLocally(apiMember))
			{
				return;
			}

			if (_r2LConflictUtils.IsIgnoredLocalElement(apiMember.LocalPath))
			{
				AddSyncErrorForWindowsNameConflictWithIgnoredLocalElement(apiMember);
				throw new SkipMemberException("Member and its children cannot be synced because it conflicts with locally ignored members.");
			}

			// Something exists on disk but is neither tracked nor ignored, so the member is
			// deferred to a later run.
			throw new SkipMemberException("Member and its children shouldn't be synced yet. They were probably created locally after the FileSystemSnapshot, so wait for the next sync run.");
		}

		// Checked before renaming because a root-level team folder clash is reported and skipped,
		// never renamed.
		if (_r2LConflictUtils.IsTeamFolderConflict(caseInsensitiveConflictingLocalMember))
		{
			_syncErrorController.AddByApiMember(OperationExecutionError.TeamFolderWindowsNameConflict, apiMember);
			throw new SkipMemberException("TeamFolder and its children cannot be synced because it has a windows name conflict with another TeamFolder.");
		}

		try
		{
			HandleNormalAndWindowsNameConflictForR2LRenameMove(caseInsensitiveConflictingLocalMember);
		}
		catch (ConflictSolvingException e)
		{
			_logger.Info($"R2LRenameMove: Cannot proceed renaming file/folder locally: {e.Message}");
			_syncErrorController.AddByLocalMember(OperationExecutionError.UnresolvableConflict, caseInsensitiveConflictingLocalMember);
			throw new SkipMemberException("Skipping R2LRenameMove");
		}
	}

	private async Task<bool> HandleR2LCreateFileInternal(LocalMember caseInsensitiveConflictingLocalMember, ApiMember apiMember, CancellationToken cancellationToken)
	{
		// With no tracked clash, only an ignored local item at the target path still blocks the
		// create.
		if (HasNoConflictByLocalMember(caseInsensitiveConflictingLocalMember))
		{
			HandleConflictByPath(apiMember);

			return ContinueWithUseCase();
		}

		// Names that differ only by case or diacritics are resolved by renaming the local item,
		// letting the remote file be created.
		if (IsWindowsNameConflict(caseInsensitiveConflictingLocalMember, apiMember))
		{
			RenameToConflict(caseInsensitiveConflictingLocalMember);

			return ContinueWithUseCase();
		}

		// Same exact name: decide by content whether to merge or to keep both.
		return await HandleLocalMemberExistsAndDownloaded(apiMember, caseInsensitiveConflictingLocalMember, cancellationToken);
	}

	private async Task<bool> HandleR2LCreateFolderInternal(ApiMember apiMember, LocalMember caseInsensitiveConflictingLocalMember)
	{
		if (HasNoConflictByLocalMember(caseInsensitiveConflictingLocalMember))
		{
			if (!PathExistsLocally(apiMember))
			{
				return ContinueWithUseCase();
			}

			if (_r2LConflictUtils.IsIgnoredLocalElement(apiMember.LocalPath))
			{
				AddSyncErrorForWindowsNameConflictWithIgnoredLocalElement(apiMember);
				throw new SkipMemberException("Member and its children cannot be synced because it conflicts with locally ignored members.");
			}

			throw new SkipMemberException("Member and its children shouldn't be synced yet. They were probably created locally after the FileSystemSnapshot, so wait for the next sync run.");
		}

		if (IsWindowsNameConflict(caseInsensitiveConflictingLocalMember, apiMember))
		{
			if (_r2LConflictUtils.IsTeamFolderConflict(caseInsensitiveConflictingLocalMember))
			{
				_syncErrorController.AddByApiMember(OperationExecutionError.TeamFolderWindowsNameConflict, apiMember);

				return SkipActualUseCase();
			}

			RenameToConflict(caseInsensitiveConflictingLocalMember);

			return ContinueWithUseCase();
		}

		return await HandleNormalConflictForR2LCreateFolder(caseInsensitiveConflictingLocalMember, apiMember);
	}

	private void HandleConflictByPath(ApiMember apiMember)
	{
		if (!PathExistsLocallyAndIsIgnoredLocalElement(apiMember))
		{
			return;
		}

		_logger.Warn($"R2LCreate with conflict: Path exists locally but is ignored local element. Pid: '{apiMember.Pid}', LocalPath: '{apiMember.LocalPath}'", apiMember);
		AddSyncErrorForWindowsNameConflictWithIgnoredLocalElement(apiMember);
		throw new SkipMemberException("Member cannot be synced because it conflicts with a locally ignored member.");
	}

	/// <summary>
	/// Looks up the cloud record under the remote parent with the same name; it can be null.
	/// </summary>
	private Task<bool> HandleLocalMemberExistsAndDownloaded(ApiMember apiMember, LocalMember existentLocalMember, CancellationToken cancellationToken)
	{
		CloudMember existentCloudMember = FindExistingCloudMember(apiMember);

		return HandleLocalMemberExistsAndDownloaded(apiMember, existentCloudMember, existentLocalMember, cancellationToken);
	}

	private Task<bool> HandleLocalMemberExistsAndDownloaded(ApiMember apiMember, CloudMember cloudMember, LocalMember localMember, CancellationToken cancellationToken)
	{
		_logger.Info($"R2LCreate file with conflict: Got existent LocalMember: Id: '{localMember.Id}', Pid: '{localMember.Pid}'");

		// Without a cloud record only the actual file contents can be compared.
		if (CloudMemberDoesNotExist(cloudMember))
		{
			return HandleLocalMemberExistsButCloudMemberDoesNotExist(apiMember, localMember);
		}

		return HandleLocalMemberExistsAndCloudMemberExists(apiMember, cloudMember, localMember, cancellationToken);
	}

	private async Task<bool> HandleLocalMemberExistsAndCloudMemberExists(ApiMember apiMember, CloudMember cloudMember, LocalMember localMember, CancellationToken cancellationToken)
	{
		// Content metadata equal to the stored cloud record means the local file was in sync, so
		// it is updated in place.
		if (FilesAreIdenticalByContentMetadata(cloudMember, localMember))
		{
			return await HandleFilesAreIdenticalByContentMetadata(apiMember, cloudMember, localMember, cancellationToken);
		}

		return HandleFilesAreNotIdenticalByContentMetadata(apiMember, localMember);
	}

	private async Task<bool> HandleLocalMemberExistsButCloudMemberDoesNotExist(ApiMember apiMember, LocalMember localMember)
	{
		if (await FilesAreIdentical(apiMember, localMember))
		{
			return await HandleFilesAreIdentical(apiMember, localMember);
		}

		return HandleFilesAreNotIdentical(apiMember, localMember);
	}

	private async Task<bool> HandleFilesAreIdentical(ApiMember apiMember, LocalMember localMember)
	{
		_logger.Info("{0} was created locally and remotely or pid rebuild or sync db deletion, both files are identical -> update", apiMember.Name);

		// This is required if the Pid was lost or the new pid is different from the existent pid
		await _conflictSolver.Merge(localMember, null, apiMember);

		// Returns false because the merge takes the place of the download.
		return SkipActualUseCase();
	}

	private bool HandleFilesAreNotIdentical(ApiMember apiMember, LocalMember localMember)
	{
		_logger.Info("{0} was created locally and remotely, both files are different -> conflict", apiMember.Name);

		RenameToConflict(localMember);

		return ContinueWithUseCase();
	}

	private async Task<bool> HandleFilesAreIdenticalByContentMetadata(ApiMember apiMember, CloudMember cloudMember, LocalMember localMember, CancellationToken cancellationToken)
	{
		// The Pid is stored on the local member after any patch, then the cloud record is
		// replaced.
		await UpdateLocalFileIfNecessary(apiMember, cloudMember, localMember, cancellationToken);
		UpdateLocalMembers(apiMember, localMember);
		UpdateCloudMemberWithApi(apiMember, cloudMember);

		return SkipActualUseCase();
	}

	private bool HandleFilesAreNotIdenticalByContentMetadata(ApiMember apiMember, LocalMember localMember)
	{
		_logger.Info("{0} got a new pid and changed locally and remotely -> create conflict", apiMember.Name);

		RenameToConflict(localMember);

		return ContinueWithUseCase();
	}

	private static bool CloudMemberDoesNotExist(CloudMember existentCloudMember)
	{
		return existentCloudMember == null;
	}

	private async Task UpdateLocalFileIfNecessary(ApiMember apiMember, CloudMember cloudMember, LocalMember localMember, CancellationToken cancellationToken)
	{
		// Compares the stored cloud record with the new remote metadata; only changed remote
		// content is downloaded.
		if (FilesAreIdenticalByContentMetadata(cloudMember, apiMember))
		{
			_logger.Info("{0} got a new pid -> update", apiMember.Name);
		}
		else
		{
			_logger.Info("{0} got a new pid and changed remotely -> patch and update", apiMember.Name);

			await _remoteToLocalService.UpdateFileLocally(apiMember, localMember, cloudMember, cancellationToken);
		}
	}

	private void UpdateLocalMembers(ApiMember apiMember, LocalMember existentLocalMember)
	{
		existentLocalMember.Pid = apiMember.Pid;
		_syncDataStore.Update(existentLocalMember);
	}

	private void UpdateCloudMemberWithApi(ApiMember apiMember, CloudMember existentCloudMember)
	{
		CloudMember updatedCloudMember = _mapper.Map<ApiMember, CloudMember>(apiMember);
		// Keeps the stored Id and pending transfer and deletion states so the mapped remote data
		// does not reset them.
		updatedCloudMember.Id = existentCloudMember.Id;
		updatedCloudMember.PendingTransferState = existentCloudMember.PendingTransferState;
		updatedCloudMember.DeletionPending = existentCloudMember.DeletionPending;
		_syncDataStore.Update(updatedCloudMember);
	}

	private CloudMember FindExistingCloudMember(ApiMember apiMember)
	{
		IReadonlyCloudMember existentCloudMember = _syncDataStore.GetCloudMembersByParentPid(apiMember.ParentPid).FirstOrDefault(cm => cm.Name == apiMember.Name);

		if (existentCloudMember != null)
		{
			_logger.Info("R2LCreate: CloudMember already exists: '" + apiMember.Name + "'");
		}

		// Maps a null result to the mapper's null result, which CloudMemberDoesNotExist then
		// checks.
		return _mapper.Map<CloudMember>(existentCloudMember);
	}

	private static bool HasNoConflictByLocalMember(LocalMember existentLocalMember)
	{
		return existentLocalMember == null;
	}

	private Task<bool> FilesAreIdentical(ApiMember apiMember, LocalMember localMember)
	{
		return _fileComparer.LocalEqualsApi(localMember, apiMember);
	}

	private bool PathExistsLocallyAndIsIgnoredLocalElement(ApiMember apiMember)
	{
		return PathExistsLocally(apiMember) && _r2LConflictUtils.IsIgnoredLocalElement(apiMember.LocalPath);
	}

	private bool FilesAreIdenticalByContentMetadata(BaseMember firstMember, BaseMember secondMember)
	{
		// The arguments are swapped on purpose to match the service's parameter order.
		return _memberStatusService.FilesIdenticalByContentMetadata(secondMember, firstMember);
	}

	private void AddSyncErrorForWindowsNameConflictWithIgnoredLocalElement(ApiMember apiMember)
	{
		_syncErrorController.AddByApiMember(OperationExecutionError.WindowsNameConflictWithIgnoredLocalFileSystemEntry, apiMember);
	}

	private LocalMember GetCaseInsensitiveConflictingLocalMember(long newParentLocalMemberId, ApiMember apiMember)
	{
		// Only siblings with a Luid count as present on disk. SingleOrDefault throws if more than
		// one matches.
		IReadonlyLocalMember localMemberSibling = _syncDataStore.GetByParentIdAndCaseInsensitiveName(newParentLocalMemberId, apiMember.LocalName).SingleOrDefault(ExistsLocally);

		return _mapper.Map<LocalMember>(localMemberSibling);
	}

	private static bool ExistsLocally(IReadonlyLocalMember member)
	{
		return member.Luid != null;
	}

	private async Task<bool> HandleNormalConflictForR2LCreateFolder(LocalMember conflictingLocalMember, ApiMember apiMember)
	{
		_logger.Info($"R2LCreate folder with conflict: Got existent LocalMember: Id: '{conflictingLocalMember.Id}', Pid: '{conflictingLocalMember.Pid}'");

		// A null Pid means the item was created locally or the sync database was lost.
		if (IsL2RCreateOrSyncDbDeletion(conflictingLocalMember))
		{
			if (conflictingLocalMember.IsFolder)
			{
				// If the user has a folder named "certfolder" and creates crypt folder "certfolder" remotely
				// then newly created and plain folder duplicate must be renamed
				if (conflictingLocalMember.IsCrypt && IsPlain(apiMember))
				{
					RenameToConflict(conflictingLocalMember);

					return ContinueWithUseCase();
				}

				// Plain folders with the same name are merged instead of duplicated.
				await MergeFolder(conflictingLocalMember, apiMember);

				return SkipActualUseCase();
			}

			// A file clashing with a remote folder is renamed.
			RenameToConflict(conflictingLocalMember);

			return ContinueWithUseCase();
		}

		// Same Pid: the local entry is the same remote item.
		if (LocalIsSameElementAsRemote(conflictingLocalMember, apiMember))
		{
			if (ExistsLocally(conflictingLocalMember))
			{
				await MergeFolder(conflictingLocalMember, apiMember);

				return SkipActualUseCase();
			}

			// Same Pid but not on disk, so the normal create runs.
			return ContinueWithUseCase();
		}
		
		// Unexpected Situation in which a near duplicate of a SyncMember exists, but the Pid is different. This may happen if the pid was lost
		RenameToConflict(conflictingLocalMember);

		return ContinueWithUseCase();
	}

	private void HandleNormalAndWindowsNameConflictForR2LRenameMove(LocalMember caseInsensitiveConflictingMember)
	{
		RenameToConflict(caseInsensitiveConflictingMember);
	}

	private async Task MergeFolder(LocalMember conflictingLocalMember, ApiMember apiMember)
	{
		CloudMember cloudMemberSibling = conflictingLocalMember.Pid == null ? null : _syncDataStore.FindCloudByPid(conflictingLocalMember.Pid);

		await _conflictSolver.Merge(conflictingLocalMember, cloudMemberSibling, apiMember);
	}

	private void RenameToConflict(LocalMember conflictingLocalMember)
	{
		_conflictSolver.RenameToConflict(conflictingLocalMember);
	}

	private static bool SkipActualUseCase()
	{
		return false;
	}

	private static bool ContinueWithUseCase()
	{
		return true;
	}

	private bool IsPlain(ApiMember apiMember)
	{
		return !_cryptMemberAnalyzer.IsCryptMember(apiMember);
	}

	private static bool ExistsLocally(LocalMember conflictingLocalMember)
	{
		return conflictingLocalMember.Luid != null;
	}

	private static bool LocalIsSameElementAsRemote(LocalMember conflictingLocalMember, ApiMember apiMember)
	{
		return conflictingLocalMember.Pid == apiMember.Pid;
	}

	private static bool IsL2RCreateOrSyncDbDeletion(LocalMember conflictingLocalMember)
	{
		return conflictingLocalMember.Pid == null;
	}

	private static bool IsWindowsNameConflict(LocalMember caseInsensitiveConflictingMember, ApiMember apiMember)
	{
		// Exact names count as a normal clash; only a case or diacritics difference counts here.
		return caseInsensitiveConflictingMember.Name != apiMember.LocalName;
	}

	private bool PathExistsLocally(ApiMember apiMember)
	{
		// Checks files and folders because the remote item may clash with either kind.
		return _file.Exists(apiMember.LocalPath) || _directory.Exists(apiMember.LocalPath);
	}
}
