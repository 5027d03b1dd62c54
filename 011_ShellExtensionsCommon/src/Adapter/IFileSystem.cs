/*
 * Abstracts the Visual Basic file and directory copy calls, with their dialog and cancel options,
 * so CopyExtensionService can use substitutes.
 */
using Microsoft.VisualBasic.FileIO;
using SearchOption = System.IO.SearchOption;

namespace ShellExtensions.Common.Adapter
{
    public interface IFileSystem
    {
        void CopyFile(string sourceFileName, string destinationFileName, UIOption showUi,
            UICancelOption onUserCancel);

        void CopyDirectory(string sourceFileName, string destinationFileName, UIOption showUi,
            UICancelOption onUserCancel);
    }
}
