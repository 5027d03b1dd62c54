namespace Core.Crypt
{
    /// <summary>
    /// Strategy for accessing Windows specific features in order to 
    /// be platform independet.
    /// </summary>
    public interface IGetPrivateProfileString
    {
        /// <summary>
        /// Alternative way to invalidate ini files by deleting just the Crypt identifier.
        /// </summary>
        string InvalidIniIdentifier { get; }
        /// <summary>
        /// Each method reads one section of the ini file at the given path.
        /// </summary>
        string ReadCryptInfoSection(string path);
        string ReadCryptIdSection(string path);
        string ReadCryptLuidSection(string path);
    }
}
