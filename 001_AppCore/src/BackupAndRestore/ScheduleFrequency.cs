/*
 * Backup schedule choices are numbered from 1, so an uninitialized value of 0 matches no member.
 */
namespace App.Core.BackupAndRestore
{
    public enum ScheduleFrequency
    {
        Never = 1,
        Daily = 2,
        Weekly = 3
    }
}
