/*
 * Refreshes the already cached current user from fresh API data and marks it as not new; this
 * class calls no database service.
 */
using Common.Infrastructure;
using Common.Logging;
using Common.UserManagement;

namespace App.Core.Services;

[NoIocRegistrationRequired]
public class AutomaticLoginStrategy : IUserInitializeStrategy
{
	private readonly ILogger _logger;
	private readonly IUserCache _userCache;
	private readonly IAliasFolderRenamer _aliasFolderRenamer;

	public AutomaticLoginStrategy(ILogger logger, IUserCache userCache, IAliasFolderRenamer aliasFolderRenamer)
	{
		_logger = logger;
		_userCache = userCache;
		_aliasFolderRenamer = aliasFolderRenamer;
	}

	public void Execute(Common.DB.Models.User userFromApi)
	{
		InMemoryUser user = _userCache.GetCurrentUser();
		user.IsNewUser = false;
		_logger.Info("Automatic login: Update existing user");
		// The rename check runs before the update, while user.Alias still holds the old alias to
		// compare against the API alias.
		_aliasFolderRenamer.RenameAliasFolderIfChanged(user.Alias, userFromApi.Alias);
		user.UpdatePartialCurrentUserFromApi(userFromApi);
	}
}
