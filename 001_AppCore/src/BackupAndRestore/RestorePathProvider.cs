/*
 * Builds target file paths for restored contacts, calendars and files under a restore base folder.
 * Contacts go to Contacts and calendars to Calendars with sanitized names, and plain files keep
 * their relative path after a containment check. Every path is finally passed through the same
 * filename counter for all three kinds.
 */
using App.Core.BackupAndRestore.Calendars.Common;
using App.Core.BackupAndRestore.Contacts.Common;
using System;
using System.IO;

namespace App.Core.BackupAndRestore
{
    public class RestorePathProvider : IRestorePathProvider
    {
        private readonly IContactFileNameHelper _contactFileNameHelper;
        private readonly IContactFilenameCounter _contactFilenameCounter;
        private readonly IInvalidCharRemover _invalidCharRemover;

        public RestorePathProvider(IContactFileNameHelper contactFileNameHelper, IContactFilenameCounter contactFilenameCounter, IInvalidCharRemover invalidCharRemover)
        {
            _contactFileNameHelper = contactFileNameHelper;
            _contactFilenameCounter = contactFilenameCounter;
            _invalidCharRemover = invalidCharRemover;
        }

        public string GetContactRestorePath(CommonContact commonContact, string baseRestorePath)
        {
            string fileName = _contactFileNameHelper.GetContactFileName(commonContact);
            string intendedRestorePath = Path.Combine(baseRestorePath, "Contacts", fileName);
            return _contactFilenameCounter.AddCountToFilename(intendedRestorePath);
        }

        public string GetCalendarRestorePath(CommonCalendar commonCalendar, string baseRestorePath)
        {
            // The extension is added before cleaning, so the whole name is sanitized; a null title
            // gives just .ics.
            string calendarTitle = _invalidCharRemover.RemoveInvalidFileNameChars(commonCalendar.Title + ".ics");
            string intendedRestorePath = Path.Combine(baseRestorePath, "Calendars", calendarTitle);
            return _contactFilenameCounter.AddCountToFilename(intendedRestorePath);
        }

        public string GetFileRestorePath(string relativeRestorePath, string baseRestorePath)
        {
            string intendedCombinedFinalPath = Path.Combine(baseRestorePath, relativeRestorePath);
            // Rejects relative paths that escape the base via .. or by being rooted, throwing
            // UnauthorizedAccessException instead of returning a path.
            if (!IsInsideBasePath(intendedCombinedFinalPath, baseRestorePath))
            {
                throw new UnauthorizedAccessException($"Restore path {intendedCombinedFinalPath} is outside of the restore folder");
            }

            return _contactFilenameCounter.AddCountToFilename(intendedCombinedFinalPath);
        }

        private static bool IsInsideBasePath(string path, string basePath)
        {
            // Full paths get one trailing separator each and are compared ignoring case: base D:\R
            // accepts D:\R\a.txt but not D:\R2\a.txt or D:\x. An empty base stands for the current
            // directory.
            string fullBasePath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)) + Path.DirectorySeparatorChar;
            string fullPath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(path)) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(fullBasePath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
