/*
 * Declares reading all CryptContainer records and deleting one of them.
 */
using System.Collections.Generic;
using Common.DB.Models;
using Common.Infrastructure;

namespace Sync.Persistence;

[NoIocRegistrationRequired]
public interface IContainerRepository
{
    IList<CryptContainer> GetAll();
    void Delete(CryptContainer container);
}
