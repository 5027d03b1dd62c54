/*
 * Applies one user initialization step to a user loaded from the database.
 */
using Common.DB.Models;

namespace App.Core.Services;

public interface IUserInitializeStrategy
{
    void Execute(User datbaseUser);
}
