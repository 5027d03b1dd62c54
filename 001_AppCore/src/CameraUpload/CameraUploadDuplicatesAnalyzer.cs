/*
 * Removes entries whose RelativePath repeats an earlier entry's path, keeping the first of each
 * group. Before returning the shorter list, it logs every entry in each duplicated group. Any
 * exception during the check is logged and the input list comes back unchanged.
 */
using Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Core.CameraUpload
{
    public class CameraUploadDuplicatesAnalyzer : ICameraUploadDuplicatesAnalyzer
    {
        private readonly ILogger _logger;

        public CameraUploadDuplicatesAnalyzer(ILogger logger)
        {
            _logger = logger;
        }

        public IList<FileEntry> RemoveAndListDuplicatedFiles(IList<FileEntry> items)
        {
            _logger.Info("CameraUpload: Start check duplicated files");

            try
            {
                // Grouping keeps input order, so Skip(1) marks every entry after the first of each
                // path as surplus. Example: paths A, B, A, A give two affected entries, the second
                // and third A.
                var affectedFiles = items.GroupBy(item => item.RelativePath)
                                         .SelectMany(grp => grp.Skip(1))
                                         .ToList();

                if (!affectedFiles.Any())
                {
                    _logger.Info("CameraUpload: No duplicated files found");
                    // The caller gets back the same list instance, not a copy.
                    return items;
                }

                // Unlike affectedFiles, this keeps the first entry of each duplicated group too,
                // so the log shows all entries that share a path.
                var items2Log = items.GroupBy(item => item.RelativePath)
                                     .Where(grp => grp.Count() > 1)
                                     .SelectMany(item => item)
                                     .ToList();

                ListDuplicatedItems(items2Log);

                // Except uses default equality, which for FileEntry as shown is reference
                // equality, so only the exact instances picked above are removed.
                return items.Except(affectedFiles).ToList();
            }
            catch (Exception e)
            {
                _logger.Info("CameraUpload: Failed to check duplicated items items", e);
            }

            return items;
        }

        private void ListDuplicatedItems(IList<FileEntry> affectedFiles)
        {
            _logger.Info("CameraUpload: List files with duplicated paths");
            var index = 1;
            foreach (var item in affectedFiles.ToList())
            {
                _logger.Info($"{index}/{affectedFiles.Count}. FilePath {item.RelativePath}, Id: {item.ItemId}, Mtime: {item.Mtime}, Size: {item.Size} ");
                index++;
            }
        }
    }
}
