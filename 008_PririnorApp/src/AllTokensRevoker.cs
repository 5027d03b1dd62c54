/*
 * Revokes both token sets in one call: first the main OAuth tokens through IOAuthService, then the
 * cached backup access token through IBackupAccessTokenRevoker, so an exception from the first
 * call stops the second.
 */
using App.Core;
using Core.OAuth.TokenRevokers;

namespace Pririnor.App
{
  public class AllTokensRevoker : IAllTokensRevoker
  {
    private readonly IOAuthService _oAuthService;
    private readonly IBackupAccessTokenRevoker _backupAccessTokenRevoker;

    public AllTokensRevoker(IOAuthService oAuthService, IBackupAccessTokenRevoker backupAccessTokenRevoker)
    {
      _oAuthService = oAuthService;
      _backupAccessTokenRevoker = backupAccessTokenRevoker;
    }

    public void RevokeAllTokens()
    {
      _oAuthService.RevokeTokens();
      _backupAccessTokenRevoker.RevokeToken();
    }
  }
}
