/*
 * Exposes one synchronous operation that revokes the backup access token.
 */
namespace Core.OAuth.TokenRevokers
{
    public interface IBackupAccessTokenRevoker
    {
        void RevokeToken();
    }
}
