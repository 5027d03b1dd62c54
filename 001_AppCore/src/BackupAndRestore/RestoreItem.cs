using System.Collections.Generic;
using App.Core.BackupAndRestore.Calendars.Common;
using App.Core.BackupAndRestore.Contacts.Common;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// One thing to restore: a file or folder downloaded from ApiPath, or a contact or calendar
    /// written from its vCard or iCal text, to each of its relative restore paths.
    /// </summary>
    public class RestoreItem
    {
        public RestoreType RestoreType { get; set; }
        public FileSystemType FileSystemType { get; set; }
        public long SizeInBytes { get; set; }
        public string ApiPath { get; set; }
        public List<string> RelativeRestorePaths { get; set; } = new List<string>();
        public CommonContact Contact { get; set; }
        public string VCardText { get; set; }
        public CommonCalendar Calendar { get; set; }
        public string ICalText { get; set; }
        public bool IsRestored { get; set; }
        /// <summary>
        /// Names the partial file of a download in progress; null until the download starts.
        /// </summary>
        public string Guid { get; set; }
    }
}
