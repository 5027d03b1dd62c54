/*
 * Holds the list of file system entries found by one enumeration together with its root entry,
 * exposes the count and lets callers enumerate the list. The list is kept by reference, and
 * Dispose passes it to ClearCompletely.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Extensions;
using Core.Models;

namespace Sync.SyncEngine;

    public class FileSystemSnapshot : IEnumerable<FileSystemEntry>, IDisposable
    {
        private readonly List<FileSystemEntry> _fileSystemEntries;

        public FileSystemSnapshot(List<FileSystemEntry> fileSystemEntries, FileSystemEntry root)
        {
            _fileSystemEntries = fileSystemEntries;
            // Root can be null; the builder passes whatever its search for an entry without a
            // parent Luid returns.
            Root = root;
        }

        public FileSystemEntry Root { get; }

        public int Count => _fileSystemEntries.Count;

        public void Dispose()
        {
            _fileSystemEntries.ClearCompletely();

            GC.SuppressFinalize(this);
        }

        public IEnumerator<FileSystemEntry> GetEnumerator()
        {
            return _fileSystemEntries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
