/*
 * Holds one flag that SetFilesystemChanged raises and only Reset clears; IsDetected reads it
 * without clearing it.
 */
namespace Sync.Services
{
    public class FilesystemChange : IFilesystemChange
    {
        private bool _fileSystemHasChanged;

        public void SetFilesystemChanged()
        {
            _fileSystemHasChanged = true;
        }

        public bool IsDetected()
        {
            return _fileSystemHasChanged;
        }

        public void Reset()
        {
            _fileSystemHasChanged = false;
        }
    }
}
