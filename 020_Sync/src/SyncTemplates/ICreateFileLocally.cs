/*
 * Creates a local file for an API member asynchronously, returning file creation data.
 */
using Common.DB.Models;
using Core.Services;
using Sync.Persistence.DataTransferObjects;

namespace Sync.SyncTemplates;

using System.Threading.Tasks;


public interface ICreateFileLocally
{
    Task<FileCreationData> CreateAsync(ApiMember apiMember, IReadonlyLocalMember localMember, CancellationToken ct);
}
