namespace Core.Crypt
{
    /// <summary>
    /// Responsible for stuff regarding to CryptIni
    /// </summary>
    public interface ILocalContainerIni
    {
        /// <summary>
        /// If it does not exist it creates the ini.
        /// </summary>
        /// <param name="path">The path of the directory containing the Crypt.ini</param>
        /// <param name="encryptedName">Optional - The encrypted member name to partially check the correct Crypt.ini</param>
        void ResetAndSave(string path, string encryptedName = "");
        /// <summary>
        /// If ini file exists in the directory, then noting happents. If it does not exist it creates the ini.
        /// </summary>
        /// <param name="path">The path of the directory containing the Crypt.ini</param>
        /// <param name="encryptedName">Optional - The encrypted member name to partially check the correct Crypt.ini</param>
        void SaveIfNotExist(string path, string encryptedName = "");
        /// <summary>
        /// Invalidates the Crypt.ini in the directory at the given path.
        /// </summary>
        void InvalidateIni(string path);
        /// <param name="memberName"> Could be the enryptet or unencrypted member name</param>
        void InvalidateIni(string parentPath, string memberName);

        /// <param name="path">The path of the directory containing the Crypt.ini</param>
        /// <returns>False if ini or value is missing</returns>
        bool ContainsValidIni(string path);

        /// <summary>
        /// Retrieves Crypt_id from Crypt_Ini
        /// </summary>
        /// <param name="path">The path to the folder which contains Crypt.ini</param>
        string ReadCryptId(string path);
        /// <summary>
        /// Reads the luid from the Crypt.ini found at the given local path.
        /// </summary>
        string ReadLuid(string localPath);
    }
}
