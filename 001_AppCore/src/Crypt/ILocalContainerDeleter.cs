/*
 * Deletes a list of containers, reporting progress and returning the failures.
 */
using Core.Models;
using System;

namespace App.Core.Crypt
{
    public interface ILocalContainerDeleter
    {
        IProgress<int> Progress { get; set; }
        ILocalContainerDeleterResult Delete(IList<ContainerDeletionInfo> containers);
    }
}
