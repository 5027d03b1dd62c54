/*
 * Runs a remote-to-local modify of one crypt file in three steps. First the member's content key
 * is decrypted. Next the content is downloaded and decrypted into a new cache file by the patcher
 * that matches the file's block level. Last the cache is copied over the sync file, but only if
 * the sync file's size and modification time still match the stored local member. The cache file
 * is deleted whether this succeeds, fails or is cancelled.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Adapter;
using Common.DB.Models;
using Common.Logging;
using Core.Services;
using Core.Utils;
using Crypt;
using Sync.Crypt;
using Sync.Persistence;
using Sync.Services;
using Sync.Synchronization.SyncTemplates;

namespace Sync.SyncTemplates.Crypt;

/// <summary>
/// Applies a remote change of a crypt file: the new content is decrypted into a cache file named by
/// FileGuid, then written over the sync file in place, so the file keeps its identity (luid). The
/// sync file must still be as the database records it, else the local edit wins and the change is
/// dropped with FileChangedLocallyDuringR2LModifyException.
/// </summary>
public class R2LModifyCryptFileStrategy : IR2LModifyFileStrategy
{
    private readonly IContentEncryptor _contentEncryptor;
    private readonly IContentKeyDecryptorService _contentKeyDecryptorService;
    private readonly ICryptR2LPatcher _cryptR2LPatcher;
    private readonly IFile _file;
    private readonly IFileService _fileService;
    private readonly IHashSyncService _hashSyncService;
    private readonly ILogger _logger;
    private readonly ISyncDataStore _syncDataStore;

    public R2LModifyCryptFileStrategy(ILogger logger, IFile file, IFileService fileService, IContentKeyDecryptorService contentKeyDecryptorService,
        ICryptR2LPatcher cryptR2LPatcher, IHashSyncService hashSyncService, IContentEncryptor contentEncryptor, ISyncDataStore syncDataStore)
    {
        _logger = logger;
        _file = file;
        _fileService = fileService;
        _contentKeyDecryptorService = contentKeyDecryptorService;
        _cryptR2LPatcher = cryptR2LPatcher;
        _hashSyncService = hashSyncService;
        _contentEncryptor = contentEncryptor;
        _syncDataStore = syncDataStore;
    }

    /// <summary>
    /// The remote size counts ciphertext; the encryptor converts it to the plain byte count that
    /// the sync file will have after the copy.
    /// </summary>
    public long GetNewLocalSize(ApiMember apiMember)
    {
        return (long)_contentEncryptor.ToPlainByteSize((ulong)apiMember.Size);
    }

    public async Task R2LModify(ApiMember apiMember, LocalMember localMember, CancellationToken ct)
    {
        _logger.Info($"R2LModify crypt file '{apiMember.LocalName}' ('{apiMember.Name}'), Pid: '{apiMember.Pid}'");

        ContentKey fileKey = _contentKeyDecryptorService.DecryptMemberKeyRecursively(apiMember);
        // CreateCacheFile leaves an empty file, so the patcher starts writing at the first block.
        string cacheFilePath = _fileService.CreateCacheFile(localMember);
        try
        {
            // Levels 0 and 1 take the whole-file path with the chash check; higher levels also get
            // the stored cloud member, which may be null.
            if (_hashSyncService.GetMaxBlockLevelForFileSize(apiMember.Size) < 2)
            {
                await _cryptR2LPatcher.PatchLevel0Or1File(apiMember, fileKey, cacheFilePath, ct);
            }
            else
            {
                await _cryptR2LPatcher.PatchLevel2OrHigherFile(apiMember, fileKey, cacheFilePath, ct, _syncDataStore.FindCloudByPid(apiMember.Pid));
            }

            // This step is reached only after the patcher returned, so a failed or cancelled
            // download leaves the sync file untouched.
            CopyOverSyncFile(cacheFilePath, apiMember.LocalPath, localMember);
        }
        finally
        {
            // This runs even when CopyOverSyncFile throws
            // FileChangedLocallyDuringR2LModifyException, so no cache file is left behind.
            _file.Delete(cacheFilePath);
        }
    }

    /// <summary>
    /// Both streams are opened with FileShare.None, so no other writer can change the sync file
    /// between the checks and the copy. The modification times are compared with milliseconds
    /// trimmed, so a difference of less than a second does not count as a local change.
    /// </summary>
    private void CopyOverSyncFile(string cacheFilePath, string syncFolderFilePath, LocalMember localMember)
    {
        using var cacheFileStream = _file.Open(cacheFilePath, FileMode.Open, FileAccess.Read, FileShare.None);
        using var syncFolderFileStream = _file.Open(syncFolderFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
        if (syncFolderFileStream.Length != localMember.Size)
        {
            throw new FileChangedLocallyDuringR2LModifyException("File size changed");
        }

        if (DateTimeConverter.TrimMilliseconds(_file.GetLastWriteTimeUtc(syncFolderFilePath)) != DateTimeConverter.TrimMilliseconds(localMember.ModificationTime))
        {
            throw new FileChangedLocallyDuringR2LModifyException("Local mtime changed");
        }

        // Truncating first makes sure shorter new content leaves no old tail: with an old length
        // of 10 bytes and new content of 6, the last 4 old bytes would otherwise remain.
        syncFolderFileStream.Instance.SetLength(0);
        cacheFileStream.Instance.CopyTo(syncFolderFileStream.Instance);
    }
}
