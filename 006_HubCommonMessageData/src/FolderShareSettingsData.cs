/*
 * Marks share settings as belonging to a folder, adding nothing to the inherited members.
 */
namespace Hub.Common.MessageData
{
    public class FolderShareSettingsData : ShareSettingsData
    {
    }
}
