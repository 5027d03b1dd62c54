/*
 * Asynchronously handles a missed L2R move for a LocalMember and reports success as a bool.
 */
using System.Threading.Tasks;
using Common.DB.Models;

namespace Sync.Services;

public interface IL2RMissedElementMover
{
    public Task<bool> HandleMissedL2RMove(LocalMember localMember);
}
