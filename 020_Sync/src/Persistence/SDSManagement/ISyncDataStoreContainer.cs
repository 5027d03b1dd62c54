/*
 * Manages one main ISyncDataStore and multifolder stores keyed by luid. CreateMain, Create,
 * LoadMain and LoadSds set stores up. AddMultifolderSds, RestoreMultifolderSds and InitializeSds
 * take a luid and an ApiMember and return an IReadonlyLocalMember. RemoveMultifolderSds and
 * RemoveStoresNotInLuidList drop stores. Callers reach a store through the Execute methods by
 * passing a delegate that receives it; ExecuteOnAllStores gathers one result per store into a
 * list.
 */
using System;
using System.Collections.Generic;
using Common.DB.Models;
using Sync.Persistence.DataTransferObjects;

namespace Sync.Persistence.SDSManagement;

public interface ISyncDataStoreContainer
{
    void LoadSds(string multifolderLuid);

    void LoadMain();

    IReadonlyLocalMember AddMultifolderSds(string luid, ApiMember apiMember);

    IReadonlyLocalMember RestoreMultifolderSds(string luid, ApiMember apiMember);
    IReadonlyLocalMember InitializeSds(string luid, ApiMember apiMember);
    
    void RemoveMultifolderSds(string luid);
    IEnumerable<IReadonlyLocalMember> GetInitializedLocalMultifolderRoots();
    
    bool ContainsInAnyStoreByLocalPid(string pid);

    /// <summary>
    /// params allows any number of multifolder luids, including none.
    /// </summary>
    void Create(params string[] multifolderLuids);

    void CreateMain();

    void Initialize();

    void InvalidateMainChash();

    void CorrectMoveBetweenStores(SyncPreparationData syncPreparationData);

    /// <summary>
    /// Removes each multifolder store whose luid is absent from the given list.
    /// </summary>
    void RemoveStoresNotInLuidList(List<string> multifolderFromDb);

    T ExecuteOnMainStore<T>(Func<ISyncDataStore, T> predicate);

    T ExecuteOnMultifolderStore<T>(string multifolderLuid, Func<ISyncDataStore, T> predicate);

    void ExecuteOnMainStore(Action<ISyncDataStore> predicate);

    List<T> ExecuteOnAllStores<T>(Func<ISyncDataStore, T> predicate);
    
    /// <summary>
    /// The return type is nullable, so a pid found in no store yields null.
    /// </summary>
    IReadonlyCloudMember? FindCloudByPidInAnyStore(string localMemberPid);
}
