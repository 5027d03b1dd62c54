/*
 * Each call gives a deletion run a new result over its own empty list, so two runs never share
 * failures.
 */
using System.Collections.Generic;
using Core.Models;
namespace App.Core.Crypt;
public class LocalContainerDeleterResultFactory : ILocalContainerDeleterResultFactory
{
    public ILocalContainerDeleterResult CreateLocalContainerDeletionResult()
    {
        return new LocalContainerDeleterResult(new List<ContainerDeletionInfo>());
    }
}
