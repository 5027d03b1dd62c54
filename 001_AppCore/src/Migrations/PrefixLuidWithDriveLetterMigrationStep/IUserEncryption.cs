/*
 * Maps one User to another User.
 */
using Common.DB.Models;
namespace App.Core.Migrations.PrefixLuidWithDriveLetterMigrationStep
{
    public interface IUserEncryption
    {
        User DecryptUser(User user);
    }
}
