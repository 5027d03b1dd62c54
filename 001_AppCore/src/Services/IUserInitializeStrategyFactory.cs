/*
 * Hands out the strategies for manual relogin, for adding a new user to the database, and for
 * automatic login.
 */
using Common.DB.Models;

namespace App.Core.Services;

public interface IUserInitializeStrategyFactory
{
    IUserInitializeStrategy GetManualReloginStrategy();
    IUserInitializeStrategy GetAddNewUserToDatabaseStrategy();
    IUserInitializeStrategy GetAutomaticLoginStrategy();
}
