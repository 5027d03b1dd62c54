/*
 * Answers local-to-remote name-conflict questions about a local member by reading its parent's
 * children from the sync data store, or the initialized multifolder roots from the store
 * container. Each check only counts or scans names and changes nothing.
 */
using System.Linq;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Enumerations;
using Sync.Persistence;
using Sync.Persistence.SDSManagement;

namespace Sync.SyncEngine;

public class L2RConflictAnalyzer : IL2RConflictAnalyzer
{
	private readonly ISyncDataStore _syncDataStore;
	private readonly ISyncDataStoreContainer _syncDataStoreContainer;

	public L2RConflictAnalyzer(ISyncDataStore syncDataStore, ISyncDataStoreContainer syncDataStoreContainer)
	{
		_syncDataStore = syncDataStore;
		_syncDataStoreContainer = syncDataStoreContainer;
	}

	/// <summary>
	/// HasParent short-circuits, so ParentId.Value is read only for members with a parent, and a
	/// member without one never conflicts here.
	/// </summary>
	public bool HasMemberNameConflictsWithUncheckedMember(LocalMember localMember)
	{
		return localMember.HasParent && HasUncheckedMemberSiblingWithSameName(localMember);
	}
	
	public bool HasMemberSiblingWithSameName(IReadonlyLocalMember localMember)
	{
		// Two children with this name are needed, so a parent with a single child of that name
		// gives false.
		return _syncDataStore.GetLocalChildrenById(localMember.ParentId.Value).Count(sibling => sibling.Name == localMember.Name) >= 2;
	}
	
	public bool CryptNameConflict(IReadonlyLocalMember localMember)
	{
		// This is true only for a plain member whose name equals the EncryptedName of an encrypted
		// sibling. The !IsCrypt test sits inside the count, so an encrypted member always gets
		// false.
		return _syncDataStore.GetLocalChildrenById(localMember.ParentId.Value).Count(sibling => sibling.EncryptedName == localMember.Name && sibling.IsCrypt && !localMember.IsCrypt) >= 1;
	}

	public  bool HasMemberNameConflictWithMultifolder(IReadonlyLocalMember localMember)
	{
		// This compares names only, against every initialized multifolder root, whatever the
		// member's parent.
		return _syncDataStoreContainer.GetInitializedLocalMultifolderRoots().Any(mf => mf.Name == localMember.Name);
	}

	private bool HasUncheckedMemberSiblingWithSameName(IReadonlyLocalMember localMember)
	{
		// One unchecked sibling of the same name is enough.
		return _syncDataStore.GetLocalChildrenById(localMember.ParentId.Value).Count(siblin => siblin.Name == localMember.Name && siblin.SubscriptionType == SubscriptionType.Unchecked) >= 1;
	}
}
