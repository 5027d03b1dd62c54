/*
 * Turns Backup data into display strings: a size via the size calculator and byte converter, a
 * finish date or the incomplete text, and a cased OS family name. Both date methods share
 * GetFormattedFinishDateInternal, which returns either the date or the resource string as an
 * object.
 */
using System.Collections.Generic;
using Common.Converters;

namespace App.Core.BackupAndRestore
{
    public class BackupFormatter : IBackupFormatter
    {
        private static readonly Dictionary<string, string> FormattedOsFamilies = new Dictionary<string, string>
        {
            { "windows", "Windows" },
            { "android", "Android" },
            { "ios", "iOS" }
        };

        private readonly IBackupAndRestoreResourcesProvider _backupAndRestoreResourcesProvider;
        private readonly IByteConverter _byteConverter;
        private readonly IBackupSizeCalculator _backupSizeCalculator;

        public BackupFormatter(IBackupAndRestoreResourcesProvider backupAndRestoreResourcesProvider, IByteConverter byteConverter, IBackupSizeCalculator backupSizeCalculator)
        {
            _backupAndRestoreResourcesProvider = backupAndRestoreResourcesProvider;
            _byteConverter = byteConverter;
            _backupSizeCalculator = backupSizeCalculator;
        }

        private object GetFormattedFinishDateInternal(Backup backup)
        {
            // A default date, or one earlier than the start date, is shown as the incomplete text.
            if (backup.FinishDate == default || backup.FinishDate < backup.StartDate)
            {
                return _backupAndRestoreResourcesProvider.LastBackupIncomplete;
            }

            return backup.FinishDate;
        }

        public string GetFormattedSize(Backup backup)
        {
            var totalSize = _backupSizeCalculator.CalculateBackupSize(backup);

            return _byteConverter.GetShortFormattedStringFromBytes(totalSize);
        }

        public string GetFormattedFinishDate(Backup backup)
        {
            // The date uses the current culture's default formatting.
            return $"{GetFormattedFinishDateInternal(backup)}";
        }

        public string GetFormattedFinishDateWithoutSeconds(Backup backup)
        {
            // The pattern gives day.month.year and 24-hour hour.minute, all with dots. It only
            // affects the date; the resource text is a string and comes out unchanged.
            return $"{GetFormattedFinishDateInternal(backup):dd.MM.yyyy HH.mm}";
        }

        public string GetFormattedOsFamily(Backup backup)
        {
            // The lookup is case-sensitive, so "Windows" or an unknown family is returned as
            // stored.
            if (!FormattedOsFamilies.TryGetValue(backup.OsFamily, out var formattedOsFamily))
            {
                return backup.OsFamily;
            }

            return formattedOsFamily;
        }
    }
}
