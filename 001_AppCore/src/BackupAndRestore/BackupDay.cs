namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// The day an automatic backup runs on, as the UI sends it: every day or one day of the week.
    /// </summary>
    public enum BackupDay
    {
        Daily,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Sunday
    }
}
