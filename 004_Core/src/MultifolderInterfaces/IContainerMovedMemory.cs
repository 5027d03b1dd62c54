/*
 * Adds ids, answers queries by encrypted name, and can be cleared.
 */
namespace Core.MultifolderInterfaces
{
    public interface IContainerMovedMemory
    {
        void Add(string id);
        bool IsMovedContainer(string encryptedName);
        void Clean();
    }
}
