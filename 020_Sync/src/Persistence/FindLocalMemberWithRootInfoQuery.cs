/*
 * Pairs the local member found by Luid with the RootPath given to the query. Execute always
 * returns a wrapper object, so a missing member shows up as a null LocalMember, not as a null
 * result.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public sealed class FindLocalMemberWithRootInfoQuery : ISyncDataQuery<LocalMemberWithRootPath?>
{
    public string Luid { get; set; } = null!;
    public string RootPath { get; set; } = null!;
    public LocalMemberWithRootPath? Execute(IReadonlyMemberGraph readonlyMemberGraph)
    {
        return new LocalMemberWithRootPath
        {
            LocalMember = readonlyMemberGraph.ContainsLocalMemberByLuid(Luid) ? readonlyMemberGraph.GetLocalMemberByLuid(Luid) : null,
            RootPath = RootPath
        };
    }
}

/// <summary>
/// Carries the lookup result together with the root path that was passed into the query.
/// </summary>
public sealed class LocalMemberWithRootPath
{
    public LocalMember? LocalMember { get; set; }
    public string RootPath { get; set; } = string.Empty;
}
