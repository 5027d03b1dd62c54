/*
 * Uploads a local file to the cloud in encrypted form through two calls on the same instance:
 * CreateAsync, then UploadFileContent. CreateAsync stores the token, path, member and mtime in
 * fields and resets the offsets, chash calculator and batching buffer. It then encrypts the name,
 * generates and encrypts a new file key, and either creates the remote file carrying the first
 * encrypted batch or fetches metadata when a Pid exists. Finally it uploads the key file and any
 * overflow file next to the file, and persists the crypt metadata. UploadFileContent resumes the
 * same chunk enumeration from the stored plain offset, uploads each batch at the running remote
 * offset, and saves the final chash. Because all this state lives in fields, an instance handles
 * one file at a time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Common.DB.Models;
using Common.Enumerations;
using Common.Logging;
using Core.API;
using Core.Services;
using Crypt;
using Sync.Crypt;
using Sync.Persistence;
using Sync.Services;
using Sync.SyncEngine;
using Sync.SyncTemplates.Plain;
using Sync.Synchronization;

namespace Sync.SyncTemplates.Crypt
{
    public class CreateCryptFileRemotely : ICreateFileRemotelyTemplate
    {
        private readonly IAccumulatingBufferFactory _accumulatingBufferFactory;
        private readonly IAccumulatingChashCalculatorFactory _accumulatingChashCalculatorFactory;
        private readonly IApiService _apiService;
        private readonly IChunkSizeProvider _chunkSizeProvider;
        private readonly IContentEncryptor _contentEncryptor;
        private readonly IContentKeyDecryptorService _contentKeyDecryptorService;
        private readonly IContentKeyEncryptor _contentKeyEncryptor;
        private readonly IContentKeyGenerator _contentKeyGenerator;
        private readonly IContentNameEncryptor _contentNameEncryptor;
        private readonly ICryptMetaDataPersister _cryptMetaDataPersister;
        private readonly IFileChunker _fileChunker;
        private readonly ILogger _logger;
        private readonly IMapper _mapper;
        private readonly IRemoteFileCreator _remoteFileCreator;
        /// <summary>
        /// The plain byte count that encrypts to one encryption chunk. The file is read in pieces
        /// of this size.
        /// </summary>
        private readonly long _requiredPlainChunkSize;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncStateMachine _syncStateMachine;
        private readonly ISyncUploadService _syncUploadService;
        private IAccumulatingBuffer? _accumulatingBuffer;
        private IAccumulatingChashCalculator? _chashCalculator;
        private CancellationToken _ct;
        /// <summary>
        /// Set by CreateFileKey and read by EnumerateChunks, so the key must exist before any chunk
        /// is enumerated.
        /// </summary>
        private ContentKey? _fileKey;
        private string? _filePath;
        private LocalMember? _localMember;
        private long _mtime;
        /// <summary>
        /// Plain bytes already read and encrypted. It is shared by both enumerations, so the second
        /// enumeration continues where the first stopped.
        /// </summary>
        private long _plainChunkOffset;
        /// <summary>
        /// Encrypted bytes already sent. This is the position for the next UploadRange.
        /// </summary>
        private long _remoteOffset;

        public CreateCryptFileRemotely(IContentKeyDecryptorService contentKeyDecryptorService, IContentKeyGenerator contentKeyGenerator, IContentKeyEncryptor contentKeyEncryptor,
            IContentNameEncryptor contentNameEncryptor, IApiService apiService, ISyncDataStore syncDataStore, IMapper mapper, ICryptMetaDataPersister cryptMetaDataPersister,
            IRemoteFileCreator remoteFileCreator, IAccumulatingChashCalculatorFactory accumulatingChashCalculatorFactory, IAccumulatingBufferFactory accumulatingBufferFactory, IFileChunker fileChunker,
            IContentEncryptor contentEncryptor, ISyncUploadService syncUploadService, ILogger logger, IChunkSizeProvider chunkSizeProvider,
            ISyncStateMachine syncStateMachine)
        {
            _contentKeyDecryptorService = contentKeyDecryptorService;
            _contentKeyGenerator = contentKeyGenerator;
            _contentKeyEncryptor = contentKeyEncryptor;
            _contentNameEncryptor = contentNameEncryptor;
            _apiService = apiService;
            _syncDataStore = syncDataStore;
            _mapper = mapper;
            _cryptMetaDataPersister = cryptMetaDataPersister;
            _remoteFileCreator = remoteFileCreator;
            _accumulatingChashCalculatorFactory = accumulatingChashCalculatorFactory;
            _accumulatingBufferFactory = accumulatingBufferFactory;
            _fileChunker = fileChunker;
            _contentEncryptor = contentEncryptor;
            _syncUploadService = syncUploadService;
            _logger = logger;
            _chunkSizeProvider = chunkSizeProvider;
            _syncStateMachine = syncStateMachine;
            _requiredPlainChunkSize = (long)_contentEncryptor.ToPlainByteSize(global::Crypt.Constants.EncryptionChunkSize);
        }

        public async Task<HandleFileFolderResult> CreateAsync(CancellationToken ct, string filePath, string parentPid, LocalMember localMember, long mtime)
        {
            _logger.Info($"L2RCreate crypt file '{localMember.Name}', Luid: '{localMember.Luid}'");
            _ct = ct;
            _filePath = filePath;
            _localMember = localMember;
            _mtime = mtime;
            localMember.IsCrypt = true;

            // The calculator is obtained for the plain local size, but it accumulates the
            // encrypted chunks.
            _chashCalculator = _accumulatingChashCalculatorFactory.GetAccumulatingChashCalculator(_localMember.Size);
            // Encrypted chunks are collected in this buffer until it is full, and each full buffer
            // is sent as one upload.
            _accumulatingBuffer = _accumulatingBufferFactory.Create(_chunkSizeProvider.GetChunkSize());
            _plainChunkOffset = 0;
            _remoteOffset = 0;

            ContentKey parentKeyPlain = _contentKeyDecryptorService.DecryptParentKeyRecursively(localMember);
            IFileName names = GetNames(parentKeyPlain);
            // The file key must be created before CreateFileOrFetchMetadata, because that method
            // may enumerate the first batch, which needs _fileKey to encrypt.
            byte[] encryptedKeyFile = CreateFileKey(parentKeyPlain, localMember.Name);

            ApiMember apiMember = await CreateFileOrFetchMetadata(parentPid, mtime, names);
            CloudMember cloudMember = CreateCloudMemberForFile(apiMember);

            // The encrypted key is uploaded into the parent folder under the key file name from
            // the name encryption, as a sibling of the file.
            FileResponse keyFileResponse = await UploadFileKey(encryptedKeyFile, parentPid, names);
            FileResponse overflowDataResponse = await HandleOverflowData(parentPid, names);
            // The overflow response is null when no overflow file name was produced.
            _cryptMetaDataPersister.L2RCreateCryptFile(localMember, cloudMember, keyFileResponse, encryptedKeyFile, overflowDataResponse, names.OverflowData);

            return new HandleFileFolderResult { ApiMember = apiMember, CloudMember = cloudMember };
        }

        /// <summary>
        /// Must follow CreateAsync on the same instance. On the creation path it continues after
        /// the batch already sent with the create request. On the existing-Pid path nothing was
        /// sent yet, so it starts at offset 0. The chash covers every chunk encrypted in both
        /// calls, because the calculator is kept across them.
        /// </summary>
        public async Task UploadFileContent()
        {
            foreach (byte[] batchedEncryptedChunk in EnumerateChunks())
            {
                await UploadChunk(batchedEncryptedChunk);
                _remoteOffset += batchedEncryptedChunk.Length;
            }

            _localMember!.Chash = _chashCalculator!.CalculateChash();
            _syncDataStore.Update(_localMember);
        }

        private IEnumerable<byte[]> EnumerateChunks()
        {
            foreach (byte[] plainChunk in _fileChunker.GetFileChunks(_filePath!, _plainChunkOffset, _requiredPlainChunkSize, _localMember!.Size))
            {
                // The offset is passed before it is advanced, so each chunk is encrypted with its
                // own starting plain position and the file's total plain size.
                byte[] encryptedChunk = _contentEncryptor.Encrypt(_fileKey!, plainChunk, _plainChunkOffset, _localMember.Size);
                _plainChunkOffset += plainChunk.Length;

                _chashCalculator!.AddChunk(encryptedChunk);
                _accumulatingBuffer!.Push(encryptedChunk);
                // Only full buffers are yielded inside the loop. Whatever is left after the last
                // chunk is flushed below, and an empty remainder is skipped.
                if (_accumulatingBuffer.IsFull())
                {
                    byte[] buffer = _accumulatingBuffer.PopWholeBuffer();
                    yield return buffer;
                }
            }

            byte[] remainingData = _accumulatingBuffer!.PopWholeBuffer();
            if (remainingData.Length != 0)
            {
                yield return remainingData;
            }
        }

        private async Task UploadChunk(byte[] batchedChunk)
        {
            // Sends the batch at the current remote offset. The caller advances the offset only
            // after the await completes.
            await _syncUploadService.UploadRange(_ct, _localMember!.Pid, _remoteOffset, batchedChunk, _mtime);
        }

        private async Task<ApiMember> CreateFileOrFetchMetadata(string parentPid, long mtime, IFileName names)
        {
            // With a stored Pid, no content is sent here. A new sync pass is requested, and the
            // content is uploaded later by UploadFileContent from offset 0.
            if (FileExistsRemotely())
            {
                TriggerResyncToFixPossibleKeyFileError();
                return _mapper.Map<ApiMember>(await _apiService.ExecuteWithAccessTokenAsync(new GetMetadata(_localMember!.Pid!, "")));
            }

            // FirstOrDefault stops the enumeration after the first yielded batch. For example, if
            // the buffer fills after three encrypted chunks, three plain chunks are consumed and
            // only those bytes travel with the create request.
            byte[]? firstChunk = EnumerateChunks().FirstOrDefault();
            // When the enumeration yields nothing, firstChunk is null and the file is created
            // without content, leaving _remoteOffset at 0.
            if (firstChunk != null)
            {
                _remoteOffset += firstChunk.Length;
            }

            ApiMember apiMember = await _remoteFileCreator.CreateFile(parentPid, names.EncryptedFileName, mtime, firstChunk);
            // The Pid is stored right after creation, so a later CreateAsync for this member takes
            // the fetch branch instead of creating another remote file.
            PersistPid(apiMember.Pid);

            return apiMember;
        }

        private void TriggerResyncToFixPossibleKeyFileError()
        {
            _syncStateMachine.RunAgain();
        }

        private bool FileExistsRemotely()
        {
            return _localMember!.Pid != null;
        }

        private CloudMember CreateCloudMemberForFile(ApiMember apiMember)
        {
            CloudMember cloudMember = _mapper.Map<CloudMember>(apiMember);
            // The cloud member is marked as pending upload because the content is sent later by
            // UploadFileContent.
            cloudMember.PendingTransferState = PendingTransferState.Upload;
            return cloudMember;
        }

        private IFileName GetNames(ContentKey parentKeyPlain)
        {
            IFileName names = _contentNameEncryptor.EncryptFileName(_localMember!.Name, parentKeyPlain);
            // The encrypted name is set on the local member and is written to the store by the
            // next data store update.
            _localMember!.EncryptedName = names.EncryptedFileName;
            return names;
        }

        private byte[] CreateFileKey(ContentKey parentKey, string plainName)
        {
            // Every call generates a new random key and keeps it in _fileKey for content
            // encryption. The returned bytes are that key encrypted under the parent key, bound to
            // the plain name.
            _fileKey = _contentKeyGenerator.Generate();
            return _contentKeyEncryptor.Encrypt(_fileKey, parentKey, plainName);
        }

        private Task<FileResponse> UploadFileKey(byte[] encryptedFileKey, string parentPid, IFileName names)
        {
            return _apiService.ExecuteWithAccessTokenAsync(new PutFileFromBufferByPid(parentPid, names.KeyFileName, encryptedFileKey, _localMember!.ModificationTime, _localMember.ModificationTime)
            );
        }

        private async Task<FileResponse?> HandleOverflowData(string parentPid, IFileName names)
        {
            // The overflow file is uploaded only when the name encryptor produced an overflow file
            // name. Otherwise null is handed to the persister along with the overflow data.
            if (string.IsNullOrEmpty(names.OverflowFileName))
            {
                return null;
            }

            return await _apiService.ExecuteWithAccessTokenAsync(
                new PutFileFromBufferByPid(parentPid, names.OverflowFileName, names.OverflowData, _localMember!.ModificationTime, _localMember.ModificationTime)
            );
        }

        private void PersistPid(string localMemberPid)
        {
            _localMember!.Pid = localMemberPid;
            _syncDataStore.Update(_localMember);
        }
    }
}
