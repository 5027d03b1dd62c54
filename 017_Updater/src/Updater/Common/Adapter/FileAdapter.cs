/*
 * Forwards each IFile call to the static System.IO.File method of the same name.
 */
using System.IO;

namespace Updater.Common.Adapter
{
  public class FileAdapter : IFile
  {
    public bool Exists(string path) => File.Exists(path);
    public string ReadAllText(string path) => File.ReadAllText(path);
    public void WriteAllText(string path, string text) => File.WriteAllText(path, text);
    public void Delete(string path) => File.Delete(path);
    /// <summary>
    /// Disposing the returned stream at once leaves an empty file, truncating any existing one, and
    /// holds no handle open.
    /// </summary>
    public void Create(string path) => File.Create(path).Dispose();
    public void Copy(string sourceFileName, string destFileName, bool overwrite) => File.Copy(sourceFileName, destFileName, overwrite);
    public void Move(string sourceFileName, string destFileName) => File.Move(sourceFileName, destFileName);
    /// <summary>
    /// The caller owns the returned writer and must dispose it.
    /// </summary>
    public StreamWriter CreateText(string fileName) => File.CreateText(fileName);
  }
}
