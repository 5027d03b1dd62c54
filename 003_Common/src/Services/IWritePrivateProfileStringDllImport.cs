namespace Common.Services
{
    /// <summary>
    /// Writes and removes ini-file entries for a path. These are the icon file and icon index, and
    /// encryption info made of an encrypted name and luid.
    /// </summary>
    public interface IWritePrivateProfileStringDllImport
    {
        void WriteIconFile(string value, string filePath);
        void WriteIconIndexGreaterWin10(string filePath);
        void WriteIconIndexLessWin10(string filePath);
        void WriteCryptInfoToCryptIni(string filePath, string encryptedName, string luid);
        void RemoveCryptInfoFromIni(string filePath);
    }
}
