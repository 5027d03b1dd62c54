/*
 * Asynchronously deletes an API member remotely through a single method.
 */
using Common.DB.Models;
using System.Threading.Tasks;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncTemplates;

public interface IDeleteRemotelyStrategy
{
    Task Delete(ApiMember apiMember);
}
