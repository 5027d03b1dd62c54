/*
 * Lists the local containers and deletes a chosen subset of them. Progress is reported as an int
 * through a callback, and the call returns a list of ContainerDeletionInfo.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.DB;
using Common.UserManagement;
using Core.Models;
using Crypt;

namespace App.Core.Services.ContainerDeletionService;

public interface IContainerDeletionService
{
    List<ContainerDeletionInfo> GetAllLocalContainers();

    IList<ContainerDeletionInfo> DeleteContainers(List<ContainerDeletionInfo> containersToDelete, Action<int> onProgressChanged);
}
