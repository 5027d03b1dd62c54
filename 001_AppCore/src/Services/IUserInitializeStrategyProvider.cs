/*
 * Picks the user initialization strategy that fits the user returned by the API.
 */
using Common.DB;
using Common.DB.Models;
using Common.UserManagement;

namespace App.Core.Services;

public interface IUserInitializeStrategyProvider
{
    IUserInitializeStrategy GetStrategy(User userFromApi);
}
