/*
 * Checks which server members and local paths the sync skips for a given user. Checker builds a
 * new FenbeNixExcludedPathChecker on each call, over a fake user cache whose GetCurrentUser
 * returns the given user. Member makes a readable and writable child of parent "p". Without team
 * folder sync, only the user's own .fenbenix folder is skipped, and with no user nothing is. With
 * team folder sync, the root, its users folder, .appdata and other users' folders without read and
 * write rights are skipped as well, in server form and under the sync folder alike, while write
 * rights alone keep a folder in.
 */
using Common.DB.Models;
using Common.UserManagement;
using Pririnor.Tests.Common;
using Sync.Services;
using Xunit;

namespace Pririnor.Tests.Sync;

/// <summary>
/// Which members the sync leaves alone: the checker the sync process registers
/// (FenbeNixExcludedPathChecker) with the sync's rule factory, for the signed-in user.
/// </summary>
public class ExclusionTests
{
    private static readonly string SyncFolder = Path.Combine(Path.GetTempPath(), "sync");

    private static Func<ApiMember, string, bool> Checker(InMemoryUser user) =>
        (member, path) => new FenbeNixExcludedPathChecker(
            Fake.Of<IUserCache>(new Dictionary<string, object> { ["GetCurrentUser"] = (Func<InMemoryUser>)(() => user) }),
            new PathExclusionRuleFactory()).PathIsExcluded(member, path);

    private static ApiMember Member(string name, bool readable = true) => new() { Name = name, ParentPid = "p", Readable = readable, Writable = readable };

    [Fact]
    public void Without_team_folders_only_the_users_hidden_folder_is_left_out_in_its_local_and_its_server_form()
    {
        var excluded = Checker(new InMemoryUser { Alias = "alice", SyncFolderPath = SyncFolder });

        Assert.True(excluded(Member(".fenbenix"), "root/users/alice/.fenbenix"));
        Assert.True(excluded(Member(".fenbenix"), Path.Combine(SyncFolder, ".fenbenix")));
        // Another user's .fenbenix path is not the signed-in user's, so it stays in.
        Assert.False(excluded(Member(".fenbenix"), "root/users/bob/.fenbenix"));
        Assert.False(excluded(Member("bob", readable: false), "root/users/bob"));
        Assert.False(excluded(new ApiMember { Name = "root" }, "root"));
        Assert.False(Checker(null)(Member(".fenbenix"), "root/users/alice/.fenbenix"));
    }

    [Fact]
    public void With_team_folders_the_root_its_users_folder_app_data_and_other_users_folders_without_rights_are_left_out()
    {
        var excluded = Checker(new InMemoryUser { Alias = "alice", SyncFolderPath = SyncFolder, IsTeamFolderSyncEnabled = true });

        Assert.True(excluded(Member(".fenbenix"), "root/users/alice/.fenbenix/"));
        Assert.True(excluded(new ApiMember { Name = "root" }, "root"));
        Assert.True(excluded(Member("users"), "root/users"));
        Assert.True(excluded(Member("users"), Path.Combine(SyncFolder, "users")));
        // Only the users folder directly below the root counts, and the same name further down
        // stays in.
        Assert.False(excluded(Member("users"), "root/team/users"));
        Assert.True(excluded(Member(".appdata"), "root/team/.appdata"));
        Assert.True(excluded(Member("bob", readable: false), "root/users/bob"));
        Assert.True(excluded(Member("bob", readable: false), Path.Combine(SyncFolder, "users", "bob")));
        Assert.False(excluded(new ApiMember { Name = "bob", ParentPid = "p", Writable = true }, "root/users/bob"));
        Assert.False(excluded(Member("team"), "root/team"));
    }
}
