/*
 * Sets the current account id from a string, and updates the current user through a call that
 * takes no arguments.
 */
namespace Sync.Services;

public interface ICurrentUserUpdater
{
    void InitializeCurrentAccountId(string accountId);

    void UpdateCurrentUser();
}
