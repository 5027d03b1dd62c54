/*
 * An immutable record of one importable device file: its path, size in bytes, optional
 * modification time and the device's item id.
 */
using System;

namespace App.Core.CameraUpload
{
    public class FileEntry
    {
        public FileEntry(string relativePath, long size, DateTime? mtime, string itemId)
        {
            RelativePath = relativePath;
            Size = size;
            Mtime = mtime;
            ItemId = itemId;
        }
        public string RelativePath { get; }

        public long Size { get; }

        public DateTime? Mtime { get; }

        public string ItemId { get; }
    }
}
