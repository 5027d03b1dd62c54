/*
 * Handles sign-in for an account that has no database row yet. It builds an in-memory user from
 * the API data, inserts a matching database user, and then caches the in-memory user marked as
 * new.
 */
using Common.DB.Models.BaseModels;
using Common.Infrastructure;
using Common.Logging;
using Common.UserManagement;

namespace App.Core.Services;

[NoIocRegistrationRequired]
public class AddNewUserToDatabaseStrategy : IUserInitializeStrategy
{
	private readonly ILogger _logger;
	private readonly IUserFromDatabaseService _userFromDatabaseService;
	private readonly IUserCache _userCache;

	public AddNewUserToDatabaseStrategy(ILogger logger, IUserFromDatabaseService userFromDatabaseService, IUserCache userCache)
	{
		_logger = logger;
		_userFromDatabaseService = userFromDatabaseService;
		_userCache = userCache;
	}

	public void Execute(Common.DB.Models.User userFromApi)
	{
		var newUser = new InMemoryUser();
		_logger.Info("Add new user to db");
		newUser.UpdatePartialCurrentUserFromApi(userFromApi);
		Common.DB.Models.User userFromDb = _userFromDatabaseService.CreateDbUserFromCurrentUser(newUser);
		// The access token and its expiry are copied from the API user onto the database user
		// before the insert, so the stored row carries them.
		userFromDb.AccessToken = userFromApi.AccessToken;
		userFromDb.AccessTokenExpirationDate = userFromApi.AccessTokenExpirationDate; 
		_userFromDatabaseService.InsertDbUser(userFromDb);
		// The Id is copied only after InsertDbUser, so the cached user gets whatever Id the insert
		// left on the database user.
		newUser.Id = userFromDb.Id;
		newUser.IsNewUser = true;
		_userCache.Add(newUser);
	}
}
