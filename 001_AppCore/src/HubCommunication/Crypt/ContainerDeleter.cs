/*
 * Deletes containers through the deletion service and reduces its results to the paths of the
 * deleted containers.
 */
using App.Core.Services.ContainerDeletionService;
using Core.Models;

namespace App.Core.HubCommunication.Crypt
{
    internal class ContainerDeleter
    {
        private readonly IContainerDeletionService _containerDeletionService;

        public ContainerDeleter(IContainerDeletionService containerDeletionService)
            => _containerDeletionService = containerDeletionService;

        /// <summary>
        /// The progress callback goes to the service unchanged. The method returns one path per
        /// result entry, in the service's order.
        /// </summary>
        public List<string> Delete(List<ContainerDeletionInfo> containers, Action<int> onProgressChanged)
        {
            var deletedContainers = _containerDeletionService.DeleteContainers(containers, onProgressChanged);
            // A null result becomes an empty list, so callers never receive null.
            if (deletedContainers is null) return new List<string>();

            return deletedContainers.Select(result => result.Path).ToList();
        }
    }
}
