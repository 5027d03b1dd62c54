/*
 * Stores application credentials: lists all of them or those with a name, and saves or deletes
 * one, returning a success flag.
 */
using System.Collections.Generic;

namespace Common.AppCredentialManagement
{
    public interface IAppCredentialRepository
    {
        IReadOnlyList<IAppCredential> FindAll();

        IReadOnlyList<IAppCredential> FindByName(string name);

        bool Save(IAppCredential appCredential);

        bool Delete(IAppCredential appCredential);
    }
}
