/*
 * Cleans crypt entries from the sync database; it takes no arguments.
 */
namespace App.Core.Crypt
{
    public interface ICryptEntrySyncDbCleaner
    {
        void Clean();
    }
}
