/*
 * Creates a remote folder for a local member under a parent pid.
 */
using System.Threading.Tasks;

using Common.DB.Models;

namespace Sync.SyncTemplates;

public interface ICreateFolderRemotelyStrategy
{
    Task<HandleFileFolderResult> Create(string parentPid, LocalMember localMember);
}
