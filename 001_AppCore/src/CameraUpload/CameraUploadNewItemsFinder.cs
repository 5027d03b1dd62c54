/*
 * Narrows a device's importable items to the ones the import folder still needs. Each item is
 * checked by the conflict resolver's ShouldSkipEntry against the folder.
 */
using App.Core.CameraUpload.Models;
using Common.Adapter;
using System.Collections.Generic;
using System.Linq;

namespace App.Core.CameraUpload
{
    public class CameraUploadNewItemsFinder : ICameraUploadNewItemsFinder
    {
        private readonly IDirectory _directory;
        private readonly ICameraUploadConflictResolver _conflictResolver;

        public CameraUploadNewItemsFinder(IDirectory directory, ICameraUploadConflictResolver conflictResolver)
        {
            _directory = directory;
            _conflictResolver = conflictResolver;
        }

        public IList<FileEntry> GetNewAndChangedItems(string importFolderPath, IList<FileEntry> importableItems)
        {
            // A missing folder cannot hold any conflicting file, so it is created and the input
            // list is returned unfiltered.
            if (!_directory.Exists(importFolderPath))
            {
                _directory.CreateDirectory(importFolderPath);
                return importableItems;
            }
            
            // ToList forces the lazy filter to run here, so every ShouldSkipEntry call happens
            // before the method returns.
            return GetNonExistingLocallyItems(importFolderPath, importableItems).ToList();
        }

        private IEnumerable<FileEntry> GetNonExistingLocallyItems(
            string importFolderPath, 
            IList<FileEntry> importableItems)
        {
            foreach (var item in importableItems)
            {
                if (!_conflictResolver.ShouldSkipEntry(item, importFolderPath))
                {
                    yield return item;
                }
            }
        }
    }
}
