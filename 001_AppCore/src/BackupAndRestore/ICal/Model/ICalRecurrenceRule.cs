/*
 * Wraps raw recurrence rule text, which the listener writes after RRULE unchanged.
 */
namespace App.Core.BackupAndRestore.ICal.Model
{
    public class ICalRecurrenceRule : IICalRecurrenceRule
    {
        public string? Text { get; set; }
    }
}
