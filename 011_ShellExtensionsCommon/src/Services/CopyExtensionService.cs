/*
 * Copies a selected file or folder to a target path with the Visual Basic copy helpers. The
 * source's attributes choose between a directory copy and a file copy, and all Windows copy
 * dialogs are shown.
 */
using System.IO;
using ShellExtensions.Common.Adapter;
using Microsoft.VisualBasic.FileIO;
using SearchOption = System.IO.SearchOption;

namespace ShellExtensions.Common.Services
{
    public class CopyExtensionService
    {
        private readonly IFile _file;
        private readonly IFileSystem _fileSystem;

        public CopyExtensionService(IFile file, IFileSystem fileSystem)
        {
            _file = file;
            _fileSystem = fileSystem;
        }

        public void CopyToSyncFolder(string sourcePath, string destinationPath)
        {
            // Any failure is swallowed and the caller gets no signal. This includes a source path
            // of 260 or more characters, which FileAdapter rejects.
            try
            {
                var fileAttributes = _file.GetAttributes(sourcePath);
                // HasFlag keeps combined attributes working; for example, Directory|ReadOnly still
                // takes the directory copy.
                if (fileAttributes.HasFlag(FileAttributes.Directory))
                {
                    _fileSystem.CopyDirectory(sourcePath, destinationPath, UIOption.AllDialogs, UICancelOption.DoNothing);
                    return;
                }
                _fileSystem.CopyFile(sourcePath, destinationPath, UIOption.AllDialogs, UICancelOption.DoNothing);
            }
            catch
            {

            }
        }
    }
}
