/*
 * Chooses how to initialize the user after an API login by checking the cache first and then the
 * database.
 */
using Common.DB.Models;
using Common.UserManagement;

namespace App.Core.Services;

public class UserInitializeStrategyProvider : IUserInitializeStrategyProvider
{
	private readonly IUserInitializeStrategyFactory _userInitializeStrategyFactory;
	private readonly IUserCache _userCache;
	private readonly IUserFromDatabaseService _userFromDatabaseService;

	public UserInitializeStrategyProvider(IUserInitializeStrategyFactory userInitializeStrategyFactory, IUserCache userCache, IUserFromDatabaseService userFromDatabaseService)
	{
		_userInitializeStrategyFactory = userInitializeStrategyFactory;
		_userCache = userCache;
		_userFromDatabaseService = userFromDatabaseService;
	}

	public IUserInitializeStrategy GetStrategy(User userFromApi)
	{
		// A cached current user wins over any database lookup, so the database is not queried in
		// that case.
		if (_userCache.GetCurrentUser() is not null)
		{
			return _userInitializeStrategyFactory.GetAutomaticLoginStrategy();
		}

		if (_userFromDatabaseService.GetUserByAccountId(userFromApi.Account) is not null)
		{
			return _userInitializeStrategyFactory.GetManualReloginStrategy();
		}

		// Reached only when neither the cache nor the database knows the account.
		return _userInitializeStrategyFactory.GetAddNewUserToDatabaseStrategy();
	}
}
