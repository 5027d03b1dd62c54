/*
 * Takes old and new alias strings and returns nothing.
 */
namespace App.Core.Services
{
    public interface IAliasFolderRenamer
    {
        void RenameAliasFolderIfChanged(string oldAlias, string newAlias);
    }
}
