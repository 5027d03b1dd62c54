namespace App.Core.BackupAndRestore
{
    public interface IFingerprintCalculator
    {
        /// <summary>
        /// A value that changes whenever the file's content changes; a backup uploads a file again
        /// when its fingerprint differs from the one recorded in files.json.
        /// </summary>
        string Calculate(string filePath);
    }
}
