/*
 * Wraps static file operations so callers can check, read, write, create, copy, move and delete
 * files through an injectable interface.
 */
using System.IO;

namespace Updater.Common.Adapter
{
    public interface IFile
    {
        bool Exists(string path);
        string ReadAllText(string path);
        void WriteAllText(string path, string text);
        void Delete(string path);
        void Create(string path);

        /// <summary>
        /// The overwrite flag decides whether an existing destination file is replaced.
        /// </summary>
        void Copy(string sourceFileName, string destFileName, bool overwrite);
        void Move(string sourceFileName, string destFileName);
        StreamWriter CreateText(string fileName);
    }
}
