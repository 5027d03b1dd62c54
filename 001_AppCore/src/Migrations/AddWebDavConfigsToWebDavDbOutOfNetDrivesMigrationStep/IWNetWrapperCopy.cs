/*
 * Returns a list of WebDavConnection values with no input.
 */
using Common.WebDav;

namespace App.Core.Migrations.AddWebDavConfigsToWebDavDbOutOfNetDrivesMigrationStep
{
    public interface IWNetWrapperCopy
    {
        List<WebDavConnection> GetExistingNetDrives();
    }
}
