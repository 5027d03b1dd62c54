/*
 * Builds a fresh strategy object on each call from the shared logger, cache, database service and
 * folder renamer; each strategy gets only the dependencies its constructor takes.
 */
using Common.Logging;
using Common.UserManagement;

namespace App.Core.Services;

public class UserInitializeStrategyFactory(
	ILogger logger,
	IUserCache userCache,
	IUserFromDatabaseService userFromDatabaseService,
	IAliasFolderRenamer aliasFolderRenamer
) : IUserInitializeStrategyFactory
{
	public IUserInitializeStrategy GetManualReloginStrategy()
	{
		return new ManualReloginStrategy(logger, userFromDatabaseService, userCache, aliasFolderRenamer);
	}

	public IUserInitializeStrategy GetAddNewUserToDatabaseStrategy()
	{
		return new AddNewUserToDatabaseStrategy(logger, userFromDatabaseService, userCache);
	}

	public IUserInitializeStrategy GetAutomaticLoginStrategy()
	{
		return new AutomaticLoginStrategy(logger, userCache, aliasFolderRenamer);
	}
}
