/*
 * Passes file and directory copies straight to the Visual Basic FileSystem helpers. Their UI
 * options decide whether progress and error dialogs appear and what a user cancel does.
 */
using Microsoft.VisualBasic.FileIO;

namespace ShellExtensions.Common.Adapter
{
    public class FileSystemAdapter : IFileSystem
    {
        public void CopyFile(string sourceFileName, string destinationFileName, UIOption showUi, UICancelOption onUserCancel)
        {
            FileSystem.CopyFile(sourceFileName, destinationFileName, showUi, onUserCancel);
        }

        public void CopyDirectory(string sourceFileName, string destinationFileName, UIOption showUi, UICancelOption onUserCancel)
        {
            FileSystem.CopyDirectory(sourceFileName, destinationFileName,showUi,onUserCancel);
        }
    }
}
