/*
 * Loads the current account's user row from the user database, decrypts it, maps it to an
 * InMemoryUser and stores it as the current user in the cache. InitializeCurrentAccountId must be
 * called first; until then the lookup compares accounts against null.
 */
using System;
using System.Linq;
using AutoMapper;
using Common.DB.Encryption;
using Common.DB.Models;
using Common.UserManagement;
using Core.DB;

namespace Sync.Services
{
    public class CurrentUserUpdater : ICurrentUserUpdater
    {
        private readonly IMapper _mapper;
        private readonly IUserCache _userCache;
        private readonly IUserDbConnectionManager _userDbConnectionManager;
        private readonly IUserEncryption _userEncryption;
        private string _accountId;

        public CurrentUserUpdater(IUserDbConnectionManager userDbConnectionManager, IUserEncryption userEncryption,
            IUserCache userCache, IMapper mapper)
        {
            _userDbConnectionManager = userDbConnectionManager;
            _userEncryption = userEncryption;
            _userCache = userCache;
            _mapper = mapper;
        }

        public void InitializeCurrentAccountId(string accountId)
        {
            _accountId = accountId;
        }

        public void UpdateCurrentUser()
        {
            using (var connectionAdapter = _userDbConnectionManager.Connection())
            {
                // Only the first matching row is used; any duplicates for the same account are
                // ignored.
                var user = connectionAdapter.Table<User>().FirstOrDefault(u => u.Account == _accountId);
                if (user != null)
                {
                    user = _userEncryption.DecryptUser(user);
                    var userForCache = _mapper.Map<InMemoryUser>(user);
                    _userCache.SetCurrentUser(userForCache);
                }
                else
                {
                    // A missing user throws and leaves the cache unchanged; the using block still
                    // disposes the connection.
                    throw new ArgumentException("User not found");
                }
            }
        }
    }
}
