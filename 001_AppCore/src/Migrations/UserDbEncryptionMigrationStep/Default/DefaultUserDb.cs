/*
 * Reads and updates users in the user database, opening a fresh connection from the path provider
 * for each call and disposing it afterwards. Instances come only from Create, since the
 * constructor is private.
 */
using Common.DB.Models;
using System.Collections.Generic;
using SQLite.DatabaseAdapter;

namespace App.Core.Migrations.UserDbEncryptionMigrationStep.Default
{
    public class DefaultUserDb : IUserDb
    {
        public static DefaultUserDb Create(IUserDbPathProvider userDbPathProvider)
        {
            return new DefaultUserDb(userDbPathProvider);
        }

        private readonly IUserDbPathProvider _userDbPathProvider;
        private readonly IDatabaseConnectionFactory _databaseConnectionFactory = new SQLiteNetDatabaseConnectionFactory();

        private DefaultUserDb(IUserDbPathProvider userDbPathProvider)
        {
            _userDbPathProvider = userDbPathProvider;
        }

        private IDatabaseConnection GetUserDbConnection()
        {
            return _databaseConnectionFactory.CreateDefaultConnection(_userDbPathProvider.FullDbPath);
        }

        public IEnumerable<User> FindAll()
        {
            using (IDatabaseConnection connection = GetUserDbConnection())
            {
                // ToList materializes the rows before the using block disposes the connection, so
                // callers enumerate an in-memory list instead of an open query.
                return connection.Table<User>().ToList();
            }
        }

        public void Update(User user)
        {
            using (IDatabaseConnection connection = GetUserDbConnection())
            {
                connection.Update(user);
            }
        }
    }
}
