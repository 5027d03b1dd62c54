/*
 * Decides whether a file on a device still needs importing, and settles clashes between a
 * downloaded temp file and a file already at its final path. ShouldSkipEntry maps the device's
 * relative path under the import folder. It skips the entry only when a local file exists and its
 * write time either can't be read or isn't judged changed by the date comparer. ResolveConflict
 * compares contents. Different files move the existing one aside to a non-conflicting name before
 * the temp file takes its place, while identical files drop the temp copy and stamp the device
 * mtime on the kept file. Failures are logged and swallowed, except on the rename-and-move path,
 * which raises CameraUploadConflictResolverException.
 */
using System;
using Common.Adapter;
using Common.Logging;

namespace App.Core.CameraUpload
{
    public class CameraUploadConflictResolver : ICameraUploadConflictResolver
    {
        private readonly IFile _file;
        private readonly IPath _path;
        private readonly IFileInfoFactory _fileInfoFactory;
        private readonly ILogger _logger;
        private readonly ICameraUploadDateTimeComparer _dateTimeComparer;
        private readonly ICameraUploadNonConflictingNameFinder _nonConflictingNameFinder;
        private readonly ICameraUploadFileComparer _fileComparer;

        public CameraUploadConflictResolver(IFile file, IPath path,
            IFileInfoFactory fileInfoFactory, ILogger logger,
            ICameraUploadDateTimeComparer dateTimeComparer,
            ICameraUploadNonConflictingNameFinder nonConflictingNameFinder,
            ICameraUploadFileComparer fileComparer)
        {
            _file = file;
            _path = path;
            _fileInfoFactory = fileInfoFactory;
            _logger = logger;
            _dateTimeComparer = dateTimeComparer;
            _nonConflictingNameFinder = nonConflictingNameFinder;
            _fileComparer = fileComparer;
        }

        public bool ShouldSkipEntry(FileEntry deviceFile, string importFolderPath)
        {
            // RelativePath starts with a directory separator, which is trimmed off. Otherwise Combine would
            // treat it as rooted and drop importFolderPath.
            var localFullPath = _path.Combine(importFolderPath, deviceFile.RelativePath.TrimStart(System.IO.Path.DirectorySeparatorChar));

            // No local file means there is nothing to clash with, so the entry is imported.
            if (!_file.Exists(localFullPath)) return false;

            DateTime? localMtime = GetSafeMtime(localFullPath);

            // An unreadable local write time makes the entry skipped, keeping the existing file
            // rather than overwriting it.
            if (!localMtime.HasValue) return true;

            // Only a change reported by the comparer leads to a fresh import. An unchanged mtime
            // falls through to skipping.
            if (_dateTimeComparer.ChangedByMtime(deviceFile.Mtime, localMtime))
            {
                _logger.Info($"{nameof(ShouldSkipEntry)}: Changed time. LocalFullPath: {localFullPath}, DeviceMtime: {deviceFile.Mtime}, LocalMtime: {localMtime}");
                return false;
            }

            return true;
        }

        private DateTime? GetSafeMtime(string localFullPath)
        {
            try
            {
                return _fileInfoFactory.NewFileInfo(localFullPath).LastWriteTime;
            }
            catch (Exception e)
            {
                _logger.Warn($"{nameof(GetSafeMtime)} failed for {localFullPath}", e);
            }

            // default for DateTime? is null, which ShouldSkipEntry reads as "skip this entry".
            return default;
        }

        public void ResolveConflict(string tempFilePath, string finalPath, DateTime? mtime)
        {
            // Different contents keep both files: the old one is renamed and the new one takes
            // finalPath.
            if (_fileComparer.FilesAreDifferent(tempFilePath, finalPath))
            {
                RenameOldFileAndMoveNew(tempFilePath, finalPath);
                return;
            }

            // Contents match, so the temp copy is redundant. If deletion fails, the temp file
            // stays behind and only a warning is logged.
            SafeDeleteFile(tempFilePath);

            // The kept local file gets the device's write time, so a later ShouldSkipEntry
            // compares the same mtime.
            SafeApplyMtime(finalPath, mtime);

            return;
        }

        private void SafeApplyMtime(string finalPath, DateTime? mtime)
        {
            // A null mtime leaves the local file's write time untouched.
            if (!mtime.HasValue) return;

            try
            {
                _file.SetLastWriteTime(finalPath, mtime.Value);
            }
            catch (Exception e)
            {
                _logger.Warn($"{nameof(ResolveConflict)} failed to apply mtime to local file '{finalPath}'", e);
            }
        }

        private void RenameOldFileAndMoveNew(string tempFilePath, string finalPath)
        {
            try
            {
                var fileDir = _path.GetDirectoryName(finalPath);
                var fileName = _path.GetFileName(finalPath);

                _logger.Info($"{nameof(RenameOldFileAndMoveNew)} renames file '{fileName}' in folder '{fileDir}'");

                // The finder gets the folder and the bare file name and returns a name that is
                // combined back with that same folder.
                var newName = _nonConflictingNameFinder.GetFileNameAndConflictNumber(fileDir, fileName);

                // The old file must leave finalPath before the temp file can move there. If the
                // second move fails, the old file stays under its new name and the failure is
                // rethrown wrapped.
                _file.Move(finalPath, _path.Combine(fileDir, newName));
                _file.Move(tempFilePath, finalPath);
            }
            catch (Exception e)
            {
                // Unlike the other helpers, this failure reaches the caller of ResolveConflict as
                // CameraUploadConflictResolverException, with the original as its inner cause.
                throw new CameraUploadConflictResolverException(e);
            }
        }

        private void SafeDeleteFile(string filePath)
        {
            try
            {
                _file.Delete(filePath);
            }
            catch (System.Exception e)
            {
                _logger.Warn($"{nameof(SafeDeleteFile)} failed for file {filePath}", e);
            }
        }
    }
}
