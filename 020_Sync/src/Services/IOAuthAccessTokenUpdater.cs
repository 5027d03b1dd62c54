/*
 * Loads the access token from the database, or renews it and then updates it.
 */
namespace Sync.Services;

public interface IOAuthAccessTokenUpdater
{
    void UpdateAccessTokenFromDatabase();
    void RenewAndUpdateAccessToken();
}
