/*
 * Builds the context tree for one calendar model so that it can be unparsed.
 */
using App.Core.BackupAndRestore.ICal.Model;

namespace App.Core.BackupAndRestore.ICal.Unparser
{
    public interface IICalParseTreeFactory
    {
        IICalContext CreateICalParseTree(IICalCalendar iCalCalendar);
    }
}
