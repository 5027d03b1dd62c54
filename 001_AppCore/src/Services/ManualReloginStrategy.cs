/*
 * Restores a user whose account already has a database row but who is not cached. It builds an
 * in-memory user from API data overlaid with the stored row, caches it, renames the alias folder
 * if the alias changed, and writes the API values back to the database.
 */
using Common.Infrastructure;
using Common.Logging;
using Common.UserManagement;

namespace App.Core.Services;

[NoIocRegistrationRequired]
public class ManualReloginStrategy : IUserInitializeStrategy
{
	private readonly ILogger _logger;
	private readonly IUserFromDatabaseService _userFromDatabaseService;
	private readonly IUserCache _userCache;
	private readonly IAliasFolderRenamer _aliasFolderRenamer;

	public ManualReloginStrategy(ILogger logger, IUserFromDatabaseService userFromDatabaseService, IUserCache userCache, IAliasFolderRenamer aliasFolderRenamer)
	{
		_logger = logger;
		_userFromDatabaseService = userFromDatabaseService;
		_userCache = userCache;
		_aliasFolderRenamer = aliasFolderRenamer;
	}

	public void Execute(Common.DB.Models.User userFromApi)
	{
		InMemoryUser user = new InMemoryUser();
		// The provider picks this strategy only after finding this row, so userFromDb is expected
		// to be non-null here.
		Common.DB.Models.User userFromDb = _userFromDatabaseService.GetUserByAccountId(userFromApi.Account);
		_logger.Info("Manual re-login: Update existing user");
		user.UpdatePartialCurrentUserFromApi(userFromApi);
		// Database values are applied after the API values, so for any field both methods set, the
		// stored value ends up in the cached user.
		user.UpdatePartiallyFromDbUser(userFromDb);
		_userCache.Add(user);
		_aliasFolderRenamer.RenameAliasFolderIfChanged(userFromDb.Alias, userFromApi.Alias);
		_userFromDatabaseService.UpdateDbUser(user, userFromApi);
	}
}
