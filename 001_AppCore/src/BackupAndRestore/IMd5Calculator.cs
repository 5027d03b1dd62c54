namespace App.Core.BackupAndRestore
{
    public interface IMd5Calculator
    {
        /// <summary>
        /// The MD5 hash of the file's content, as lower-case hex.
        /// </summary>
        string Calculate(string filePath);
    }
}
