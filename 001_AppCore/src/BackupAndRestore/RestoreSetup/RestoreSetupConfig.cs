/*
 * Holds the state of one restore setup: the backup and the target path. For each category it also
 * keeps the items found in the backup, a Do* flag for whether that category is chosen, and a
 * CanRestore* flag for whether there is anything to restore.
 */
using System.Collections.Generic;
using System.Linq;

namespace App.Core.BackupAndRestore.RestoreSetup;

    public class RestoreSetupConfig
    {
        public Backup? Backup { get; set; }
        public string? RestorePath { get; set; }
        /// <summary>
        /// Every collection starts empty rather than null, so each CanRestore* stays false until
        /// the initializer loads items for that category.
        /// </summary>
        public Files? Files { get; set; } = new Files();
        /// <summary>
        /// The selection builder and the size calculator read SelectedFiles, while CanRestoreFiles
        /// and the item counter read Files.Items.
        /// </summary>
        public IList<RestoreItem> SelectedFiles { get; set; } = new List<RestoreItem>();
        public bool DoFilesRestore { get; set; }
        public bool CanRestoreFiles =>
            Files != null && Files.Items.Any();
        public IList<RestoreItem> Images { get; set; } = new List<RestoreItem>();
        public bool DoImageRestore { get; set; }
        public bool CanRestoreImages =>
            Images != null && Images.Any();
        public IList<RestoreItem> Videos { get; set; } = new List<RestoreItem>();
        public bool DoVideosRestore { get; set; }
        public bool CanRestoreVideos =>
            Videos != null && Videos.Any();
        public IList<RestoreItem> Audios { get; set; } = new List<RestoreItem>();
        public bool DoAudiosRestore { get; set; }
        public bool CanRestoreAudios =>
            Audios != null && Audios.Any();
        public IList<RestoreItem> Calendars { get; set; } = new List<RestoreItem>();
        public bool DoCalendarsRestore { get; set; }
        public bool CanRestoreCalendars =>
            Calendars != null && Calendars.Any();
        public IList<RestoreItem> Contacts { get; set; } = new List<RestoreItem>();
        public bool DoContactsRestore { get; set; }
        public bool CanRestoreContacts =>
            Contacts != null && Contacts.Any();
    }
