using System.Threading;
using System.Threading.Tasks;
using Common.DB.Models;
using Common.Enumerations;
using Common.Logging;
using Core.Services;
using Crypt;
using Sync.Crypt;
using Sync.Persistence;

namespace Sync.SyncTemplates.Crypt;

/// <summary>
/// Resumes an interrupted download of a crypt file into the file at the given path: the cloud
/// member is marked download-pending, then the content is patched by the file's block level.
/// </summary>
public class R2LModifyR2LInterruptedCreateCryptFileStrategy : IR2LModifyR2LInterruptedCreateFileStrategy
{
    private readonly IContentEncryptor _contentEncryptor;
    private readonly IContentKeyDecryptorService _contentKeyDecryptorService;
    private readonly ICryptR2LPatcher _cryptR2LPatcher;
    private readonly IHashSyncService _hashSyncService;
    private readonly ILogger _logger;
    private readonly ISyncDataStore _syncDataStore;

    public R2LModifyR2LInterruptedCreateCryptFileStrategy(ILogger logger, IContentKeyDecryptorService contentKeyDecryptorService,
        ICryptR2LPatcher cryptR2LPatcher, IHashSyncService hashSyncService, IContentEncryptor contentEncryptor, ISyncDataStore syncDataStore)
    {
        _logger = logger;
        _contentKeyDecryptorService = contentKeyDecryptorService;
        _cryptR2LPatcher = cryptR2LPatcher;
        _hashSyncService = hashSyncService;
        _contentEncryptor = contentEncryptor;
        _syncDataStore = syncDataStore;
    }

    /// <summary>
    /// The local file holds the plain content, which is shorter than the encrypted remote one.
    /// </summary>
    public long GetNewLocalSize(ApiMember apiMember)
    {
        return (long)_contentEncryptor.ToPlainByteSize((ulong)apiMember.Size);
    }

    public async Task PatchR2L(ApiMember apiMember, LocalMember localMember, CloudMember cloudMember, string pathToFile, CancellationToken ct)
    {
        _logger.Info($"R2LModify interrupted R2LCreate crypt file '{apiMember.LocalName}' ('{apiMember.Name}'), Pid: '{apiMember.Pid}'");
        cloudMember.PendingTransferState = PendingTransferState.Download;
        _syncDataStore.Update(cloudMember);

        ContentKey fileKey = _contentKeyDecryptorService.DecryptMemberKeyRecursively(apiMember);
        if (_hashSyncService.GetMaxBlockLevelForFileSize(apiMember.Size) < 2)
        {
            await _cryptR2LPatcher.PatchLevel0Or1File(apiMember, fileKey, pathToFile, ct);
        }
        else
        {
            await _cryptR2LPatcher.PatchLevel2OrHigherFile(apiMember, fileKey, pathToFile, ct, cloudMember);
        }
    }
}
