/*
 * Holds one backup configuration: the selected root and file paths, a name that defaults to the
 * machine name, a schedule, and the flag for removing deleted files. It supports value comparison
 * and an independent copy.
 */
using Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Core.BackupAndRestore
{
    public class BackupSettings : IEquatable<BackupSettings>
    {
        public List<string> BackupRootPaths { get; set; } = new List<string>();

        public List<string> BackupFilePaths { get; set; } = new List<string>();

        public string Name { get; set; } = Environment.MachineName;

        public ScheduleDefinition ScheduleDefinition { get; set; } = new ScheduleDefinition();

        public bool RemoveDeletedFilesInBackup { get; set; }

        /// <summary>
        /// Root paths are compared in order, so the same paths in another order are unequal;
        /// BackupFilePaths takes no part in the comparison.
        /// </summary>
        public bool Equals(BackupSettings other)
        {
            return other != null
                   && ScheduleDefinition.Equals(other.ScheduleDefinition)
                   && Name.Equals(other.Name)
                   && BackupRootPaths.SequenceEqual(other.BackupRootPaths)
                   && RemoveDeletedFilesInBackup == other.RemoveDeletedFilesInBackup;
        }

        public BackupSettings Copy()
        {
            // ToList builds new lists and the schedule is rebuilt field by field, so changing the
            // copy's paths or schedule leaves this instance unchanged.
            var backupSettings = new BackupSettings
            {
                BackupRootPaths =  BackupRootPaths.Clone().ToList(),
                BackupFilePaths = BackupFilePaths.Clone().ToList(),
                RemoveDeletedFilesInBackup = RemoveDeletedFilesInBackup,
                ScheduleDefinition = new ScheduleDefinition
                {
                    DayOfWeek = ScheduleDefinition.DayOfWeek,
                    HourOfDay = ScheduleDefinition.HourOfDay,
                    Frequency = ScheduleDefinition.Frequency
                },
                Name = Name
            };

            return backupSettings;
        }
    }
}
