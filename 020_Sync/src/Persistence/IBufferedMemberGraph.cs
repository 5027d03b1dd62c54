/*
 * Combines the writable and read-only member graph with a SaveChanges call.
 */
namespace Sync.Persistence;

public interface IBufferedMemberGraph : IMemberGraph, IReadonlyMemberGraph
{
    void SaveChanges();
}
