namespace Common.Services.ShortcutService.CloudStorage
{
    /// <summary>
    /// Refreshes Explorer so that shell changes show up.
    /// </summary>
    public interface IWindowsFileExplorer
    {
        void Refresh();
    }
}
