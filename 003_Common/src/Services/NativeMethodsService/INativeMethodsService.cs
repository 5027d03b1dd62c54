namespace Common.Services.NativeMethodsService
{
    /// <summary>
    /// Moves a file to the Recycle Bin and refreshes a path's overlay icon.
    /// </summary>
    public interface INativeMethodsService
    {
        void MoveToRecycleBin(string filePath);
        void RefreshOverlayIcon(string path, bool isFolder);
    }
}
