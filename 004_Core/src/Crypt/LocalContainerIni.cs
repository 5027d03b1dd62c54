/*
 * Maintains the desktop.ini inside a local crypt folder, which records the folder's LUID and its
 * encrypted name in a crypt section. Writes go through the DLL-import wrapper, and the file is
 * then marked hidden and system; reads go through the private-profile reader. ResetAndSave
 * rewrites the file unconditionally, SaveIfNotExist writes only a missing file and checks it by
 * reading it back, and InvalidateIni strips the crypt section and deletes the file when nothing is
 * left. Paths are folder paths, turned into the ini path by IniPath, which also accepts a path
 * that already ends in desktop.ini.
 */
using Autofac;
using Common.DB.Models;
using Common.Logging;
using Common.Services;
using Core.Services;
using System;
using System.IO;

namespace Core.Crypt
{
    public class LocalContainerIni : ILocalContainerIni
    {
        public const string DesktopIni = "desktop.ini";
        private readonly ISafeIoService _safeIoService;
        private readonly IWritePrivateProfileStringDllImport _writePrivateProfileStringDllImport;
        private readonly ILuidFactory _luidFactory;
        private readonly IGetPrivateProfileString _privateProfileString;

        public LocalContainerIni(ISafeIoService safeIoService,
            IWritePrivateProfileStringDllImport writePrivateProfileStringDllImport,
            ILuidFactory luidFactory,
            IGetPrivateProfileString privateProfileString)
        {
            _safeIoService = safeIoService;
            _writePrivateProfileStringDllImport = writePrivateProfileStringDllImport;
            _luidFactory = luidFactory;
            _privateProfileString = privateProfileString;
        }

        /// <summary>
        /// Does nothing when the folder is missing. Otherwise it deletes any existing desktop.ini
        /// and writes a new one with the folder's current LUID, without the read-back check that
        /// SaveIfNotExist does.
        /// </summary>
        public void ResetAndSave(string path, string encryptedName = "")
        {
            if (!_safeIoService.DirectoryExists(path))
            {
                return;
            }

            var luid = _luidFactory.SafeGetLuidByPath(path);
            var iniPath = IniPath(path);

            DeleteInternal(iniPath);
            SaveInternal(iniPath, luid, encryptedName);
        }

        public void SaveIfNotExist(string path, string encryptedName = "")
        {
            if (!_safeIoService.DirectoryExists(path))
            {
                return;
            }

            var iniPath = IniPath(path);

            // An existing file is kept as it is, even if its LUID or encrypted name differ from
            // the current ones.
            if (Exists(iniPath))
            {
                return;
            }

            string luid;
            string? previousLuid = null;
            // Each retry asks for the LUID again, and a failed validation has already deleted the
            // file. The loop retries only while the LUID changes, so it ends once a read-back
            // matches or the same LUID comes back again.
            do
            {
                luid = _luidFactory.SafeGetLuidByPath(path);
                if (luid == previousLuid)
                {
                    return;
                }
                previousLuid = luid;
                SaveInternal(iniPath, luid, encryptedName);
            } while (!ValidateIni(iniPath, luid, encryptedName));
        }

        /// <summary>
        /// The interpolation turns a null name into an empty string before writing. The attributes
        /// are set on the same path after the write.
        /// </summary>
        private void SaveInternal(string path, string luid, string? encryptedName = null)
        {
            _writePrivateProfileStringDllImport.WriteCryptInfoToCryptIni(path, $"{encryptedName}", luid);
            _safeIoService.SetFileAttributes(path, FileAttributes.Hidden | FileAttributes.System);
        }

        /// <summary>
        /// path is already the ini path; ReadLuid and ReadCryptId run it through IniPath, which
        /// leaves it unchanged because it ends in desktop.ini. On a mismatch the file is deleted,
        /// so the next attempt starts from an empty state.
        /// </summary>
        private bool ValidateIni(string path, string luid, string encryptedName)
        {
            if (ReadLuid(path) == luid && ReadCryptId(path) == encryptedName)
            {
                return true;
            }
            _safeIoService.DeleteFile(path);
            return false;
        }

        /// <summary>
        /// The crypt section is removed only if the file exists. Afterwards the file is deleted if
        /// its remaining text is empty or only whitespace.
        /// </summary>
        public void InvalidateIni(string path)
        {
            var iniPath = IniPath(path);
            RemoveCryptSection(iniPath);

            DeleteWhenEmpty(iniPath);
        }

        /// <summary>
        /// Same as above for the child folder memberName under parentPath, e.g. ("C:\a", "b")
        /// targets C:\a\b\desktop.ini.
        /// </summary>
        public void InvalidateIni(string parentPath, string memberName)
        {
            var iniPath = IniPath(parentPath, memberName);
            RemoveCryptSection(iniPath);

            DeleteWhenEmpty(iniPath);
        }

        private void DeleteWhenEmpty(string iniPath)
        {
            if (string.IsNullOrWhiteSpace(_safeIoService.ReadAllText(iniPath)))
            {
                Delete(iniPath);
            }
        }

        private void Delete(string path)
        {
            DeleteInternal(path);
        }

        private void RemoveCryptSection(string pathToIni)
        {
            if (!Exists(pathToIni))
            {
                return;
            }

            _writePrivateProfileStringDllImport.RemoveCryptInfoFromIni(pathToIni);
        }

        /// <summary>
        /// Valid means the file exists and its crypt info section reads back as "CryptId", ignoring
        /// case; the LUID and the encrypted name are not checked.
        /// </summary>
        public bool ContainsValidIni(string path)
        {
            var iniPath = IniPath(path);
            if (!Exists(iniPath))
            {
                return false;
            }

            var result = _privateProfileString.ReadCryptInfoSection(iniPath);
            return string.Equals(result, "CryptId", StringComparison.OrdinalIgnoreCase);
        }

        public string ReadCryptId(string path)
        {
            return _privateProfileString.ReadCryptIdSection(IniPath(path));
        }

        public string ReadLuid(string path)
        {
            var luid = _privateProfileString.ReadCryptLuidSection(IniPath(path));
            // Null, empty and the reader's invalid identifier all return string.Empty, so callers
            // get one value for "no usable LUID".
            return !string.IsNullOrEmpty(luid) && !luid.Equals(_privateProfileString.InvalidIniIdentifier) ? luid : string.Empty;
        }

        private void DeleteInternal(string pathToIni) => _safeIoService.DeleteFile(pathToIni);
        private bool Exists(string pathToIni) => _safeIoService.FileExists(pathToIni);

        /// <summary>
        /// EndsWith uses the default case-sensitive comparison, so "C:\x\desktop.ini" is returned
        /// unchanged while "C:\x" becomes "C:\x\desktop.ini".
        /// </summary>
        private static string IniPath(string path) => path.EndsWith(DesktopIni) ? path : Path.Combine(path, DesktopIni);
        private static string IniPath(string parent, string name) => Path.Combine(parent, name, DesktopIni);
    }
}
