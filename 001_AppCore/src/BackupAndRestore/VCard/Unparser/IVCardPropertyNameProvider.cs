/*
 * Supplies the property name string used for each contact field when building vCards.
 */
namespace App.Core.BackupAndRestore.VCard.Unparser
{
    public interface IVCardPropertyNameProvider
    {
        string FullName { get; }

        string Name { get; }

        string Birthday { get; }

        string Address { get; }

        string Email { get; }

        string Telephone { get; }

        string Organization { get; }
    }
}
