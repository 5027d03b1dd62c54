namespace Common.Services.ShortcutService.CloudStorage
{
    /// <summary>
    /// Returns placeholder strings for the provider and for its team folder root.
    /// </summary>
    public interface IProviderPlaceholderService
    {
        string GetCloudStorageProviderPlaceholder();
        string GetCloudStorageProviderTeamFolderRootPlaceholder();
    }
}
