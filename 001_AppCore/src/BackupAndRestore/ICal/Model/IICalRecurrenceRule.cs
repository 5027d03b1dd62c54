/*
 * Recurrence rule of an event, carried as plain text.
 */
using Common.Infrastructure;

namespace App.Core.BackupAndRestore.ICal.Model
{
    [NoIocRegistrationRequired]
    public interface IICalRecurrenceRule
    {
        string Text { get; }
    }
}
