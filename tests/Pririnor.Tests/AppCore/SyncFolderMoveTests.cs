using App.Core.Services;
using Common.Services.AppService;
using Pririnor.Tests.Common;
using Xunit;

namespace Pririnor.Tests.AppCore;

public class SyncFolderMoveTests
{
    /// <summary>
    /// A move checks each path as it will be in the new place: the part below the sync folder goes
    /// under the new one, also when a parent folder's name holds the sync folder's name.
    /// </summary>
    [Fact]
    public void A_path_below_the_sync_folder_is_placed_below_the_new_one()
    {
        var adjuster = new PathAdjuster(Fake.Of<IAppService>(new Dictionary<string, object> { ["SyncFolderName"] = "PRIRINOR FenbeNix" }));

        Assert.Equal("/new/PRIRINOR FenbeNix/a/b.txt",
            adjuster.GetPathForNewFolder("/home/me/old PRIRINOR FenbeNix/PRIRINOR FenbeNix/a/b.txt", "/new/PRIRINOR FenbeNix"));
    }
}
