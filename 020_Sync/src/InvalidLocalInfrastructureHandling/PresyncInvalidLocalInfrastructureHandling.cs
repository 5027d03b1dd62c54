/*
 * Before sync, gathers folders that should exist locally but do not and passes them to the
 * unsubscribe command. It acts only when team folder sync is enabled for the current user, and
 * gathering also requires the data store to be the main sync. Missing team folders are always
 * included. If the users folder is missing, the users member is reported and alias detection is
 * not run. Otherwise the missing alias folder is added instead.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DB.Models;
using Sync.Persistence;
using Common.UserManagement;

namespace Sync.InvalidLocalInfrastructureHandling;

public class PresyncInvalidLocalInfrastructureHandling : IPresyncInvalidLocalInfrastructureHandling
{
    private readonly IMissingAliasDetection _aliasDetection;
    private readonly ISyncDataStore _syncDataStore;
    private readonly IMissingTeamfolderDetection _teamfolderDetection;
    private readonly IMissingFolderUnsubscribeCommand _unsubscribeCommand;
    private readonly IUserCache _userCache;
    private readonly IMissingUsersfolderDetection _usersfolderDetection;

    public PresyncInvalidLocalInfrastructureHandling(IUserCache userCache, IMissingFolderUnsubscribeCommand unsubscribeCommand,
        IMissingTeamfolderDetection teamfolderDetection, IMissingUsersfolderDetection usersfolderDetection,
        IMissingAliasDetection aliasDetection, ISyncDataStore syncDataStore)
    {
        _userCache = userCache;
        _unsubscribeCommand = unsubscribeCommand;
        _teamfolderDetection = teamfolderDetection;
        _usersfolderDetection = usersfolderDetection;
        _aliasDetection = aliasDetection;
        _syncDataStore = syncDataStore;
    }

    public List<IReadonlyLocalMember> GetMissingButExpectedMember()
    {
        // If either condition fails, the result is an empty list, and the unsubscribe command does
        // nothing with it.
        if (!_userCache.GetCurrentUser().IsTeamFolderSyncEnabled || !_syncDataStore.IsMainSync)
        {
            return new List<IReadonlyLocalMember>();
        }

        List<IReadonlyLocalMember> deletedTeamfolderMember = _teamfolderDetection.GetDeletedMember();
        List<IReadonlyLocalMember> deletedUsersMember = _usersfolderDetection.GetDeletedMember();

        if (deletedUsersMember.Any())
        {
            // Union drops duplicates by the members' default equality.
            return deletedTeamfolderMember.Union(deletedUsersMember).ToList();
        }

        List<IReadonlyLocalMember> missingAliasMember = _aliasDetection.GetDeletedMember();

        return deletedTeamfolderMember.Union(missingAliasMember).ToList();
    }

    public void Execute()
    {
        // This repeats the flag check in GetMissingButExpectedMember; when the store is not the
        // main sync, the command receives an empty list and changes nothing.
        if (!_userCache.GetCurrentUser().IsTeamFolderSyncEnabled)
        {
            return;
        }

        List<IReadonlyLocalMember> missingButExpectedMember = GetMissingButExpectedMember();

        _unsubscribeCommand.Execute(missingButExpectedMember);
    }
}
