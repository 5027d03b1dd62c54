/*
 * Gathers shared names and sizes used across the program: folder and file names, a startup switch,
 * a buffer size limit, database file names, keys for a crypt settings section and a table of step
 * sizes. Members are const, so their values are copied into each calling assembly at compile time,
 * and a change reaches that assembly only when it is rebuilt. The one static readonly array is
 * instead read at run time.
 */
namespace Common
{
    public static class Constants
    {
        public const string DownloadsFolderName = ".cache";
        public const string LogsFolderName = "Logs";
        public const string DataFolderName = "Data";
        public const string AppDataFolderName = ".appdata";

        #region Files
        public const string AppIconName = "appicon.ico";
        public const string SyncFolderIconWin10Name = "SyncFolderIcon10.ico";
        public const string SyncFolderIconWin8Name = "SyncFolderIcon8.ico";
        public const string DesktopIni = "desktop.ini";
        public const string TeamsShortcutSuffix = "Teams";

        #endregion

        #region fenbeNixDataFolder
        public const string UsersFolderName = "users";

        #endregion

        #region startup parameter

        public const string AutoPlayParam = "/autoplay";

        #endregion

        #region chunk_sizes

        /// <summary>
        /// 5 × 1024 × 1024 = 5,242,880 bytes (5 MiB).
        /// </summary>
        public const long MaxBufferSize = 1024 * 1024 * 5;
        public const string DynamicChunksizeUrl = "https://static.chunks.example/windows/chunksize.json";

        #endregion

        #region NetDrive

        public const string WebdavProtocolFilter = "webdav";

        #endregion

        #region Log

        public const string ChannelFileName = "channel.txt";
        public const string SyncLogFileName = "syncLog.txt";
        public const string SyncLogFileName0 = "syncLog.0.txt";
        public const string SyncLogFileName1 = "syncLog.1.txt";
        public const string SyncLogFileName2 = "syncLog.2.txt";
        public const string SyncLogFileName3 = "syncLog.3.txt";
        public const string SyncLogFileName4 = "syncLog.4.txt";

        #endregion

        #region sync

        public const string SyncDbName = "sync.db";
        public const string MultifolderDbName = "multifolder.db";

        #endregion

        #region Crypt
        public const string CryptMoveMemory = "CryptMoveMemory";
        public const string CryptInfoSection = ".CryptInfo";
        public const string CryptIniIdKey = "CryptId";
        public const string CryptIniHash = "CryptHash";
        public const string CryptIniLuidKey = "FolderLuid";
        public const int LuidSize = 20;
        #endregion

        /// <summary>
        /// Each entry from the second on is 256 times the one before, climbing from 2^12 to 2^60
        /// before the final zero entry.
        /// </summary>
        public static readonly ulong[] ChashStepSizeTable =
        {
            0x1000UL,                 // 4K
            0x100000UL,               // 1M
            0x10000000UL,             // 256M
            0x1000000000UL,           // 64G
            0x100000000000UL,         // 16T
            0x10000000000000UL,       // 4P
            0x1000000000000000UL,     // 1E
            0x0UL                     // unlimited
        };

        /// <summary>
        /// Seven is the index of the last entry in ChashStepSizeTable, which has eight entries
        /// counted from zero.
        /// </summary>
        public const int ChashMaxTopLevel = 7;
    }
}
