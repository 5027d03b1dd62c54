namespace Updater.Common.Services
{
    /// <summary>
    /// Provides an interface for hashing related methods.
    /// </summary>
    public interface IHasher
    {
        /// <summary>
        /// Checks whether the hash matches the file hash.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="hash">The hash to be checked.</param>
        /// <returns><c>true</c> if the file hash is valid, <c>false</c> otherwise.</returns>
        bool Verify(string filePath, string hash);

        /// <summary>
        /// Hashes the specified file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>The hash of the file.</returns>
        string Hash(string filePath);
    }
}
