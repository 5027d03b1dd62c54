/*
 * Builds a string identifier for a file from the first character of its path and the 64-bit file
 * index that the injected Win32 file API reports. A second method returns null instead of
 * throwing.
 */
using System;
using Common.Adapter;
using Common.Logging;

namespace Core.Services
{
    public class LuidFactory : ILuidFactory
    {
        private readonly IWin32FileApi _win32FileApi;
        private readonly ILogger _logger;

        public LuidFactory(IWin32FileApi win32FileApi, ILogger logger)
        {
            _win32FileApi = win32FileApi;
            _logger = logger;
        }

        /// <summary>
        /// Gets a luid of the file at path, built from the drive letter and the file index.
        /// Return string with LUID
        /// </summary>
        public string GetLuidByPath(string path)
        {
            uint nFileIndexHigh, nFileIndexLow;
            ulong nFileIndex;
            var fileInformation = _win32FileApi.GetFileInformationByPath(path);
            nFileIndexHigh = fileInformation.FileIndexHigh;
            nFileIndexLow = fileInformation.FileIndexLow;
            // The high half is shifted into the upper 32 bits and the low half is added, so high 1
            // and low 0x2A give 0x10000002A.
            nFileIndex = (ulong) nFileIndexHigh << 32;
            nFileIndex += nFileIndexLow;
            // The index is formatted as uppercase hex after the path's first character, so C:\x
            // with that index yields C-10000002A.
            return path[0] + "-" + nFileIndex.ToString("X");
        }
        public string SafeGetLuidByPath(string path)
        {
            // Null or empty paths return null before any lookup, since path[0] would fail on them.
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            try
            {
                return GetLuidByPath(path);
            }
            catch (Exception exception)
            {
                // Any failure is logged as a warning and becomes a null result.
                _logger.Warn("Can't get luid for file {0}", path, exception);
            }

            return null;
        }
    }
}
