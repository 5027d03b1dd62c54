/*
 * Inspects a fully loaded device tree for two purposes: deciding whether the device looks like a
 * locked phone, and collecting files whose extension is in the current import mode's list.
 * Collection walks the tree depth first and turns each matching entry into a FileEntry. Entries
 * without a size are skipped; entries without a modification time are kept with a null time.
 */
using App.Core.CameraUpload.Models;
using App.Core.CameraUpload.Settings;
using Common.Logging;
using System.Collections.Generic;
using System.Linq;
using WpdNet.Lib.Misc;
using WpdNet.Lib.Model;

namespace App.Core.CameraUpload
{
    public class FullyLoadedWpdManager : IFullyLoadedWpdManager
    {
        private readonly ICameraUploadImportedExtensionsProvider _extensionsProvider;
        private readonly ILogger _logger;

        public FullyLoadedWpdManager(ICameraUploadImportedExtensionsProvider extensionsProvider, ILogger logger)
        {
            _extensionsProvider = extensionsProvider;
            _logger = logger;
        }

        public bool IsDeviceALockedSmartphone(FullyLoadedWpd wpd)
        {
            // A device flagged as a locked Samsung device counts as locked without the structural
            // checks below.
            if (wpd.WpdItem.IsLockedSamsungDevice)
            {
                return true;
            }

            // Locked smartphones have no content
            if (IsPhoneOrMediaPlayer(wpd.WpdItem) && HasNoChildren(wpd.WpdItem))
            {
                return true;
            }

            // Ignore devices with just 1 top-level data aggregator folder
            return HasExactlyOneFunctionalObjectAtRoot(wpd.WpdItem);
        }

        private bool HasExactlyOneFunctionalObjectAtRoot(WpdRootEntry device)
        {
            // True only when the root has exactly one child, and that child is a functional object
            // with no children of its own.
            return device.Children.Count == 1 && device.Children.First().ContentType.Type == ItemContentType.FunctionalObject && HasNoChildren(device.Children.First());
        }

        private bool IsPhoneOrMediaPlayer(WpdRootEntry device)
        {
            return device.DeviceType != null
                && (device.DeviceType.Type == DeviceType.MediaPlayer
                || device.DeviceType.Type == DeviceType.Phone);
        }

        private bool HasNoChildren(BaseWpdEntry entry)
        {
            return !entry.Children.Any();
        }

        public IList<FileEntry> GetImportableFiles(FullyLoadedWpd wpd)
        {
            // The extensions are lowercased once here, and entry extensions are lowercased before
            // lookup, so matching ignores case.
            var extensions = _extensionsProvider
                .GetExtensionsForCurrentImportMode()
                .Select(x => x.ToLower())
                .ToArray();

            var result = new List<FileEntry>();

            GetDeviceContentRecursively(result, wpd.WpdItem, extensions);

            return result;
        }

        private void GetDeviceContentRecursively(ICollection<FileEntry> result, BaseWpdEntry currentParentItem,
            string[] allowedExtensions)
        {
            foreach (var child in currentParentItem.Children)
            {
                // Matching is by name only. A matching child is collected and not descended into;
                // every other child is searched recursively.
                if (AllowedExtensionsListContains(allowedExtensions, child.Name))
                {
                    var fileEntry = ConvertToFileEntry(child);

                    if (fileEntry != null)
                    {
                        result.Add(fileEntry);
                    }          
                }
                else
                {
                    GetDeviceContentRecursively(result, child, allowedExtensions);
                }
            }
        }

        static bool AllowedExtensionsListContains(string[] allowedExtensions, WpdNet.Lib.Model.Properties.INameProperty property)
        {
            // A missing name or extension yields null, which never matches because every list
            // element comes from ToLower and is non-null.
            return allowedExtensions.Contains(property?.FileNameExtension?.ToLower());
        }

        private FileEntry ConvertToFileEntry(WpdEntry entry)
        {
            // Returning null tells the caller to skip this entry, so a file without a size is
            // never imported.
            if (entry.Size == null)
            {
                _logger.Warn("Failed to get size for " + entry.FullPath);
                return null;
            }

            // A missing time is logged, but the entry is still imported with a null Mtime.
            if (entry.ModificationTime == null || entry.ModificationTime.Date == null)
            {
                _logger.Warn("Failed to get mtime for " + entry.FullPath);
                return new FileEntry(entry.FullPath, entry.Size.Value, null, entry.Id);
            }

            return new FileEntry(entry.FullPath, entry.Size.Value, entry.ModificationTime.Date.Value, entry.Id);
        }
    }
}
