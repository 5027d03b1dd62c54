/*
 * Renders an iCalendar model into its complete text form as one string.
 */
using App.Core.BackupAndRestore.ICal.Model;

namespace App.Core.BackupAndRestore.ICal.Generator
{
    public interface IICalGenerator
    {
        string Generate(IICalCalendar iCalCalendar);
    }
}
