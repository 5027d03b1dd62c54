/*
 * Exposes one synchronous operation that revokes all tokens.
 */
namespace Core.OAuth.TokenRevokers
{
    public interface IAllTokensRevoker
    {
        void RevokeAllTokens();
    }
}
