/*
 * An ApiPath whose root folder path is a plain settable property.
 */
namespace Sync;

public class SyncFolderApiPath : ApiPath
{
    public override string RootFolderPath { get; set; }
}
