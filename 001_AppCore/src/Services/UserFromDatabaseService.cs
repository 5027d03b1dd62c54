/*
 * Keeps the user table, the in-memory user cache and the sync side in step. Several writes build
 * or load a User, copy values from an InMemoryUser with TakeValuesFrom, save it through the
 * repository and then call UpdateUserData to notify the sync side. Logout, deletion and
 * initialization clear the cache. With no cached user, some methods throw NoCurrentUserException
 * and others return quietly. UpdateDatabaseUserBy logs errors and does not throw them.
 */
using App.Core.IPC;
using AutoMapper;
using Common.DB.Models;
using Common.Enumerations;
using Common.Exceptions;
using Common.Logging;
using Common.UserManagement;
using Core.API;
using Core.DB;
using System;

namespace App.Core.Services
{
    public class UserFromDatabaseService : IUserFromDatabaseService
    {
        private readonly ILogger _logger;
        private readonly IUserRepository _userRepository;
        private readonly IUserCache _userCache;
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;
        private readonly IMapper _mapper;

        public UserFromDatabaseService(ILogger logger, IUserRepository userRepository, IUserCache userCache, IAppToSyncCommunicator appToSyncCommunicator, IMapper mapper)
        {
            _logger = logger;
            _userRepository = userRepository;
            _userCache = userCache;
            _appToSyncCommunicator = appToSyncCommunicator;
            _mapper = mapper;
        }

        /// <summary>
        /// Copies only these four fields, and only in memory; nothing is saved here.
        /// </summary>
        public void UpdatePartialCurrentUser(InMemoryUser currentInMemoryUser, InMemoryUser newInMemoryUserData)
        {
            currentInMemoryUser.IsSelectiveSyncActive = newInMemoryUserData.IsSelectiveSyncActive;
            currentInMemoryUser.FenbeNixLanguage = newInMemoryUserData.FenbeNixLanguage;
            currentInMemoryUser.FenbeNixSkin = newInMemoryUserData.FenbeNixSkin;
            currentInMemoryUser.SyncFolderPath = newInMemoryUserData.SyncFolderPath;
        }

        public void Logout()
        {
            _logger.Info("Logout user");

            // With no current user, the repository logout is skipped and only the cache is
            // cleared.
            if (_userCache.GetCurrentUser() != null)
            {
                _userRepository.Logout(_userCache.GetCurrentUser().Account);
            }
            _userCache.ClearAllUsers();
        }

        public User GetUserByAccountId(string account)
        {
            return _userRepository.GetUserByAccountId(account);
        }

        public void UpdateDbUser(InMemoryUser currentInMemoryUser)
        {
            _logger.Info("Start update user in db");
            // A new User holding just the Id is filled from the in-memory user, so fields that
            // TakeValuesFrom does not set keep User's defaults on this object.
            var user = new User { Id = currentInMemoryUser.Id };
            user.TakeValuesFrom(currentInMemoryUser);
            _userRepository.Update(user);
            _appToSyncCommunicator.UpdateUserData();
            _logger.Info("Finish update user in db");
        }

        public void UpdateDbUser(InMemoryUser currentInMemoryUser, User userFromApi)
        {
            _logger.Info("Start update user in db");
            var user = new User { Id = currentInMemoryUser.Id };
            user.TakeValuesFrom(currentInMemoryUser);
            // The token and its expiry come from the API user and replace whatever TakeValuesFrom
            // copied.
            user.AccessToken = userFromApi.AccessToken;
            user.AccessTokenExpirationDate = userFromApi.AccessTokenExpirationDate;
            _userRepository.Update(user);
            _appToSyncCommunicator.UpdateUserData();
            _logger.Info("Finish update user in db");
        }

        public User CreateDbUserFromCurrentUser(InMemoryUser currentInMemoryUser)
        {
            // Only builds the User: nothing is saved, and Id is not set here.
            var user = new User();
            user.TakeValuesFrom(currentInMemoryUser);
            return user;
        }

        public void ResetExistingSyncFolderPath(string syncFolderPath)
        {
            var user = _userRepository.GetUserBySyncFolderPath(syncFolderPath);
            // If no user has that path, nothing changes and the sync side is not notified.
            if (user is null)
            {
                return;
            }

            user.SyncFolderPath = null;
            _userRepository.Update(user);
            _appToSyncCommunicator.UpdateUserData();
        }

        public void UpdateIsTeamFolderSyncEnabledForCurrentUser(bool value)
        {
            var currentUser = _userCache.GetCurrentUser();

            if (currentUser == null)
            {
                throw new NoCurrentUserException();
            }

            // The database row is updated first, then the cached user, and the sync side is
            // notified last.
            var user = _userRepository.GetUserByAccountId(currentUser.Account);
            user.IsTeamFolderSyncEnabled = value;
            _userRepository.Update(user);
            currentUser.IsTeamFolderSyncEnabled = value;
            _userCache.SetCurrentUser(currentUser);

            _logger.Info($"TeamFolder Sync set to: {value}");
            _appToSyncCommunicator.UpdateUserData();
        }

        public void DeleteCurrentUser()
        {
            var user = _userCache.GetCurrentUser();
            if (user == null)
            {
                throw new NoCurrentUserException();
            }

            var userToDelete = _userRepository.GetUserByAccountId(user.Account);
            // The cache is cleared after deletion; the sync side is not notified here.
            _userRepository.Delete(userToDelete);
            _userCache.ClearAllUsers();
        }

        public void InitializeCurrenUserFromDb()
        {
            var user = _userRepository.GetActiveUser();

            _logger.Info("InitializeCurrenUserFromDb");

            // The cache is cleared before the lookup result is checked, so with no active user the
            // cache ends up empty.
            _userCache.ClearAllUsers();

            if (user == null)
            {
                return;
            }

            var inMemoryUser = _mapper.Map<User, InMemoryUser>(user);

            _userCache.Add(inMemoryUser);
        }

        public void InitializeDatabase()
        {
            _userRepository.InitializeDatabase();
        }

        public void UpdateAccessTokenOnCurrentUser(string accessToken, DateTime accessTokenExpirationDate)
        {
            var currentUser = _userCache.GetCurrentUser();

            if (currentUser == null)
            {
                return;
            }

            // Only the stored row changes; the cached user and the sync side are not updated.
            _userRepository.UpdateAccessTokenByAccountId(currentUser.Account, accessToken, accessTokenExpirationDate);
        }

        public bool IsValidAccessTokenOnCurrentUser(AccessToken accessToken)
        {
            var user = _userRepository.GetActiveUser();

            // Valid only if both the token and its expiry equal the active user's stored values; a
            // different token returns false without checking the expiry.
            if (accessToken.Token.Equals(user.AccessToken))
            {
                return accessToken.ExpirationDate.Equals(user.AccessTokenExpirationDate);
            }

            return false;
        }

        public User InsertDbUser(User dbUser)
        {
            // Returns the same object it was given, after Insert.
            _userRepository.Insert(dbUser);

            return dbUser;
        }

        public void UpdateDatabaseUserBy(InMemoryUser inMemoryUser)
        {
            try
            {
                // Unlike UpdateDbUser, this loads the stored row by account, so fields that
                // TakeValuesFrom does not set keep their saved values; an unknown account is
                // skipped quietly.
                var user = _userRepository.GetUserByAccountId(inMemoryUser.Account);

                if (null == user)
                {
                    return;
                }

                user.TakeValuesFrom(inMemoryUser);
                _userRepository.Update(user);
                _appToSyncCommunicator.UpdateUserData();
            }
            catch (Exception e)
            {
                // The error is logged and not rethrown, so callers cannot tell whether the update
                // happened.
                _logger.Error("Failed to update user", e);
            }
        }
    }
}
