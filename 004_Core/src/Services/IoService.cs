/*
 * Moves, copies and deletes folder trees through injected file-system adapters, and raises an
 * event for each folder created and each file copied during a copy. A move between paths that
 * share a first character goes through MoveFolder, which either renames the folder outright or
 * merges it into an existing target with the recursive DirectoryMove. Any other move copies the
 * tree with DirectoryCopy and then deletes the source. Copying walks the tree depth-first, so
 * subscribers see a folder before its files and before its subfolders.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Adapter;

namespace Core.Services
{
    /// <summary>
    /// Carries the length of a copied file together with its source and destination paths.
    /// </summary>
    public class FileCopiedEventArgs : System.EventArgs
    {
        public FileCopiedEventArgs(long size, string oldPath, string newPath)
        {
            Size = size;
            OldPath = oldPath;
            NewPath = newPath;
        }

        public long Size { get; }

        public string OldPath { get; }

        public string NewPath { get; }
    }

    public class FolderCopiedEventArgs : System.EventArgs
    {
        public FolderCopiedEventArgs(string oldPath, string newPath)
        {
            OldPath = oldPath;
            NewPath = newPath;
        }

        public string OldPath { get; }

        public string NewPath { get; }
    }

    public class IoService : IIoService
    {
        private readonly IDirectoryInfoFactory _directoryInfoFactory;
        private readonly IDirectory _directory;
        private readonly IPath _path;
        private readonly IFile _file;

        public event FileCopiedEventHandler FileCopiedEvent;
        public event FolderCopiedEventHandler FolderCopiedEvent;

        public IoService(IDirectoryInfoFactory directoryInfoFactory, IDirectory directory, IPath path, IFile file)
        {
            _directoryInfoFactory = directoryInfoFactory;
            _directory = directory;
            _path = path;
            _file = file;
        }

        public bool MoveOrCopyAndDeleteFolder(string oldPath, string newPath)
        {
            // Identical paths count as already done, so nothing is moved or deleted.
            if (oldPath == newPath)
            {
                return true;
            }
            // Only the first characters are compared: C:\a and C:\b both start with C and are
            // moved, while C:\a to D:\b is copied and then deleted.
            if (oldPath.First() == newPath.First())
            {
                MoveFolder(oldPath, newPath);
            }
            else
            {
                DirectoryCopy(oldPath, newPath);
            }

            // A plain rename leaves no source behind. A merge leaves the source directory in
            // place, and a copy leaves the whole original tree, so in those cases the source is
            // deleted recursively here.
            if (Directory.Exists(oldPath) && oldPath != newPath)
            {
                _directory.Delete(oldPath, true);
            }

            return true;
        }

        public bool CopyFolder(string oldPath, string newPath)
        {
            DirectoryCopy(oldPath, newPath);

            return true;
        }

        /// <summary>
        /// Same as CopyFolder, but the copy passes overwrite true, so files already at the
        /// destination are replaced.
        /// </summary>
        public bool CopyFolderWithOverwrite(string oldPath, string newPath)
        {
            DirectoryCopy(oldPath, newPath, true);

            return true;
        }

        private void MoveFolder(string oldPath, string newPath)
        {
            // When the destination does not exist, a single rename is enough; otherwise the
            // contents are merged into it.
            if (!Directory.Exists(newPath))
            {
                _directory.Move(oldPath, newPath);
                return;
            }

            DirectoryMove(oldPath, newPath);
        }

        public void DeleteFolder(string path)
        {
            _directory.Delete(path, true);
        }

        /// <summary>
        /// Merges the source tree into an existing destination. Each file replaces any file of the
        /// same name there, a subfolder missing at the destination is moved whole, and a subfolder
        /// already present is merged by recursion.
        /// </summary>
        private void DirectoryMove(string sourceDirName, string destDirName)
        {
            var dir = _directoryInfoFactory.NewDirectoryInfo(sourceDirName);
            var dirs = dir.GetDirectories();
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            if (!Directory.Exists(destDirName))
            { 
                _directory.CreateDirectory(destDirName);
            }

            var files = dir.GetFiles();
            foreach (var file in files)
            {
                string temppath = _path.Combine(destDirName, file.Name);
                // The existing target file is deleted first so that the move can take its place.
                if (_file.Exists(temppath))
                {
                    _file.Delete(temppath);
                }
                file.MoveTo(temppath);
            }

            foreach (var subdir in dirs)
            {
                string temppath = _path.Combine(destDirName, subdir.Name);
                if (!_directory.Exists(temppath))
                    _directory.Move(subdir.FullName, temppath);
                else
                {
                    DirectoryMove(subdir.FullName, temppath);
                }
            }
        }

        /// <summary>
        /// Copies the tree depth-first, and overwrite is passed to every file copy and every
        /// recursive call, so it applies at all levels.
        /// </summary>
        private void DirectoryCopy(string sourceDirName, string destDirName, bool overwrite = false)
        {
            var dir = _directoryInfoFactory.NewDirectoryInfo(sourceDirName);
            var dirs = dir.EnumerateDirectories();
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            if (!_directory.Exists(destDirName))
            {
                _directory.CreateDirectory(destDirName);
            }

            // Raised once the destination exists and before any of its files are copied.
            RaiseDirectoryCopiedEvent(sourceDirName, destDirName);

            var files = dir.EnumerateFiles();
            foreach (var file in files)
            {
                // The source path is rebuilt from sourceDirName, so event paths keep the prefix
                // the caller passed in.
                string oldPath = _path.Combine(sourceDirName, file.Name);
                string temppath = _path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, overwrite);
                // Raised after each copy, carrying the source file's Length.
                RaiseFileCopiedEvent(file.Length, oldPath, temppath);
            }

            foreach (var subdir in dirs)
            {
                string temppath = _path.Combine(destDirName, subdir.Name);
                DirectoryCopy(subdir.FullName, temppath, overwrite);
            }
        }

        private void RaiseFileCopiedEvent(long size, string oldPath, string newPath)
        {
            FileCopiedEvent?.Invoke(this, new FileCopiedEventArgs(size, oldPath, newPath));
        }

        private void RaiseDirectoryCopiedEvent(string oldPath, string newPath)
        {
            FolderCopiedEvent?.Invoke(this, new FolderCopiedEventArgs(oldPath, newPath));
        }
    }
}
