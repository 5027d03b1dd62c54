/*
 * Returns a sequence of User and updates a single User.
 */
using Common.DB.Models;

namespace App.Core.Migrations.UserDbEncryptionMigrationStep
{
    public interface IUserDb
    {
        IEnumerable<User> FindAll();

        void Update(User user);
    }
}
