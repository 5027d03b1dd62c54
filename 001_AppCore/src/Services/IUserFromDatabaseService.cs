/*
 * Keeps the database user record in step with the in-memory user. It can insert, create, update in
 * whole or in part, delete, and log out. It also stores an access token with its expiry and
 * validates access tokens. UpdateDbUser has two overloads, one of which also takes the user
 * returned by the API. InitializeDatabase and InitializeCurrenUserFromDb set up state from the
 * database.
 */
using System;
using Common.DB.Models;
using Common.UserManagement;
using Core.API;

namespace App.Core.Services;

public interface IUserFromDatabaseService
{
    void UpdateDatabaseUserBy(InMemoryUser inMemoryUser);
    void UpdatePartialCurrentUser(InMemoryUser currentInMemoryUser, InMemoryUser newInMemoryUserData);
    void Logout();
    User GetUserByAccountId(string account);
    void UpdateDbUser(InMemoryUser currentInMemoryUser);
    void UpdateDbUser(InMemoryUser currentInMemoryUser, User userFromApi);
    User InsertDbUser(User currentUser);
    User CreateDbUserFromCurrentUser(InMemoryUser currentInMemoryUser);
    void ResetExistingSyncFolderPath(string syncFolderPath);
    void UpdateIsTeamFolderSyncEnabledForCurrentUser(bool value);
    void DeleteCurrentUser();
    void InitializeCurrenUserFromDb();
    void InitializeDatabase();
    void UpdateAccessTokenOnCurrentUser(string accessToken, DateTime accessTokenExpirationDate);
    bool IsValidAccessTokenOnCurrentUser(AccessToken accessToken);
}
