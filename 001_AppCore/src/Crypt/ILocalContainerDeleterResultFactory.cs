/*
 * Creates a result object for collecting failed container deletions.
 */
namespace App.Core.Crypt
{
    public interface ILocalContainerDeleterResultFactory
    {
        ILocalContainerDeleterResult CreateLocalContainerDeletionResult();
    }
}
