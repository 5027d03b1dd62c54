/*
 * Creates a plain file on the remote side in two calls that share state through fields.
 * CreateAsync stores the token, path, member and mtime, then posts the file with its first chunk
 * through IRemoteFileCreator. It then copies the new Pid onto the local member and stores the pair
 * in the sync store as pending upload. UploadFileContent sends the rest of the file from where the
 * first chunk ended. It reads only the fields CreateAsync set, so CreateAsync must run first on
 * the same instance.
 */
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Common.DB.Models;
using Common.Logging;
using Core.Services;
using Sync.Persistence;
using Sync.Services;

namespace Sync.SyncTemplates.Plain
{
    public class CreatePlainFileRemotely : ICreateFileRemotelyTemplate
    {
        readonly IFileChunker _fileChunker;
        readonly ILogger _logger;
        readonly IMapper _mapper;
        readonly IRemoteFileCreator _remoteFileCreator;
        readonly ISyncDataStore _syncDataStore;
        readonly ISyncUploadService _syncUploadService;
        readonly IUploadRequestSizeService _uploadRequestSizeService;
        CancellationToken _ct;
        string _filePath;
        LocalMember _localMember;
        long _mtime;
        /// <summary>
        /// Byte offset where the next chunk starts; each chunk sent advances it by that chunk's
        /// length.
        /// </summary>
        long _position;
        long _requestedChunkSize;

        public CreatePlainFileRemotely
        (
            ILogger logger,
            IMapper mapper,
            IRemoteFileCreator remoteFileCreator,
            IUploadRequestSizeService uploadRequestSizeService,
            IFileChunker fileChunker,
            ISyncUploadService syncUploadService,
            ISyncDataStore syncDataStore
        )
        {
            _logger = logger;
            _mapper = mapper;
            _remoteFileCreator = remoteFileCreator;
            _uploadRequestSizeService = uploadRequestSizeService;
            _fileChunker = fileChunker;
            _syncUploadService = syncUploadService;
            _syncDataStore = syncDataStore;
        }

        public async Task<HandleFileFolderResult> CreateAsync(CancellationToken ct, string filePath, string parentPid, LocalMember localMember, long mtime)
        {
            _logger.Info($"L2RCreate plain file '{localMember.Name}', Luid: '{localMember.Luid}'");
            _ct = ct;
            _filePath = filePath;
            _localMember = localMember;
            _mtime = mtime;
            _requestedChunkSize = _uploadRequestSizeService.GetAllowedUploadRequestSize().RequestSize;
            var firstChunk = _fileChunker.GetFirstChunk(_filePath, _requestedChunkSize, _localMember.Size);

            var apiMember = await _remoteFileCreator.CreateFile(parentPid, localMember.Name, mtime, firstChunk);
            // The first chunk already went up with the create request, so the offset moves past
            // it; with a 1,000 byte first chunk, UploadFileContent starts at offset 1000.
            _position += firstChunk.Length;
            // The Pid is set before the pair is stored, and UploadFileContent later uploads to
            // _localMember.Pid, which is this same object.
            localMember.Pid = apiMember.Pid;
            var cloudMember = CreateCloudMemberForFile(apiMember);
            _syncDataStore.L2RCreatePlainElement(localMember, cloudMember);
            return new HandleFileFolderResult()
            {
                ApiMember = apiMember,
                CloudMember = cloudMember
            };
        }

        public async Task UploadFileContent()
        {
            foreach (var chunk in _fileChunker.GetFileChunks(_filePath, _position, _requestedChunkSize, _localMember.Size))
            {
                // The range starts at the current offset, and the offset grows only after the
                // await succeeds, so a failed upload leaves it at the start of the failed chunk.
                await _syncUploadService.UploadRange(_ct, _localMember.Pid, _position, chunk, _mtime);
                _position += chunk.Length;
            }
        }

        CloudMember CreateCloudMemberForFile(ApiMember apiMember)
        {
            var cloudMember = _mapper.Map<CloudMember>(apiMember);
            // The cloud record is stored as Upload pending, because content beyond the first chunk has
            // not been uploaded yet.
            cloudMember.PendingTransferState = Common.Enumerations.PendingTransferState.Upload;
            return cloudMember;
        }
    }
}
