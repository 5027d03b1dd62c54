/*
 * Carries a WebDav password; it defaults to an empty SecureString, so it is not null unless set to
 * null.
 */
using Common.Extensions;
using System.Security;

namespace App.Core.WebDav.Configuration
{
  public class WebDavPwConfig
  {
    public SecureString Password { get; set; } = string.Empty.ToSecureString();
  }

}
