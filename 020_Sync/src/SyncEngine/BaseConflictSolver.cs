/*
 * Base for conflict solvers. It builds a conflict name by putting a local-time stamp in front of a
 * member's name, and moves the file or folder to that name inside the same parent directory. It
 * can also flag the matching cloud member as having a local-to-remote rename pending. Any failure
 * of the move comes back as a ConflictSolvingException that names the source and target paths.
 */
using System;
using Common.Adapter;
using Common.DB.Models;
using Common.Logging;
using Sync.Persistence;
using Sync.Services;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine
{
    public abstract class BaseConflictSolver
    {
        private readonly IFile _file;
        private readonly IDirectory _directory;
        private readonly IDateTimeFactory _dateTimeFactory;
        private readonly IPath _path;
        protected readonly ISyncDataStore SyncDataStore;
        protected readonly ILocalPathService LocalPathService;
        protected readonly ILogger Logger;

        protected BaseConflictSolver(
            IFile file,
            IDirectory directory,
            IDateTimeFactory dateTimeFactory,
            ILogger logger,
            ILocalPathService localPathService,
            ISyncDataStore syncDataStore,
            IPath path
        )
        {
            _file = file;
            _directory = directory;
            _dateTimeFactory = dateTimeFactory;
            _path = path;
            SyncDataStore = syncDataStore;
            LocalPathService = localPathService;
            Logger = logger;
        }

        /// <summary>
        /// The target path is returned through renamedPath so the caller can update stored metadata
        /// with the member's new location. The overload below does the same move without handing
        /// the path back.
        /// </summary>
        protected void RenameOnFileSystem(string originalPath, bool isFolder, string conflictName, out string renamedPath)
        {
            var directoryName = _path.GetDirectoryName(originalPath);
            renamedPath = _path.Combine(directoryName, conflictName);
            Rename(originalPath, isFolder, renamedPath);
        }

        protected void RenameOnFileSystem(string originalPath, bool isFolder, string conflictName)
        {
            var directoryName = _path.GetDirectoryName(originalPath);
            var intendedRenamedPath = _path.Combine(directoryName, conflictName);
            Rename(originalPath, isFolder, intendedRenamedPath);
        }

        /// <summary>
        /// Folders and files need separate move calls on IDirectory and IFile. Only the message of
        /// the caught exception goes into the ConflictSolvingException, so its type and stack trace
        /// are not kept.
        /// </summary>
        private void Rename(string originalPath, bool isFolder, string renamedPath)
        {
            try
            {
                if (isFolder)
                {
                    _directory.Move(originalPath, renamedPath);
                }
                else
                {
                    _file.Move(originalPath, renamedPath);
                }
            }
            catch (Exception e)
            {
                throw new ConflictSolvingException($"Failed to resolve conflict of '{originalPath}' to '{renamedPath}': {e.Message}");
            }
        }

        /// <summary>
        /// Uses local time (Now), not UTC, and writes the time with dashes instead of colons, since
        /// colons are not allowed in Windows file names. Two calls for the same name within the
        /// same second yield the same conflict name.
        /// </summary>
        protected string GetConflictingName(string name)
        {
            return $"conflict.{_dateTimeFactory.Now.Instance:yyyy-MM-dd HH-mm-ss}_{name}";
        }

        /// <summary>
        /// A member without a Pid has never reached the cloud, so there is no cloud record to flag.
        /// When a record is found, L2RRenameMovePending is set and saved at once.
        /// </summary>
        protected void SetL2RRenamePending(LocalMember localMember)
        {
            if (localMember.Pid == null)
            {
                return;
            }

            var cloudMember = SyncDataStore.FindCloudByPid(localMember.Pid);

            if (cloudMember == null)
            {
                return;
            }

            cloudMember.L2RRenameMovePending = true;
            SyncDataStore.Update(cloudMember);
        }
    }
}
