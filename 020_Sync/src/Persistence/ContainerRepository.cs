/*
 * Lists and deletes CryptContainer rows through the injected connection. GetAll reads the whole
 * table into a list, and Delete removes the row of the object it is given.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DB.Models;
using SQLite.DatabaseAdapter;

namespace Sync.Persistence;

public class ContainerRepository : IContainerRepository
{
    private readonly IDatabaseConnection _databaseConnection;

    public ContainerRepository(IDatabaseConnection databaseConnection)
    {
        _databaseConnection = databaseConnection;
    }

    public IList<CryptContainer> GetAll()
    {
        return _databaseConnection.Table<CryptContainer>().ToList();
    }

    public void Delete(CryptContainer container)
    {
        _databaseConnection.Delete(container);
    }
}
