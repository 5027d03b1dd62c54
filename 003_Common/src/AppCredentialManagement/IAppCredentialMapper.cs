/*
 * Converts between stored ICredential objects and IAppCredential values in both directions.
 */
using Common.AppCredentialManagement.Adapter;

namespace Common.AppCredentialManagement
{
    public interface IAppCredentialMapper
    {
        IAppCredential Map(ICredential credential);
        ICredential Map(IAppCredential appCredential);
    }
}
