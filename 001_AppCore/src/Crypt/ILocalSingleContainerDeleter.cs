/*
 * Deletes one container, the single-item counterpart of ILocalContainerDeleter.
 */
using Core.Models;

namespace App.Core.Crypt
{
    public interface ILocalSingleContainerDeleter
    {
        void Delete(ContainerDeletionInfo container);
    }
}
