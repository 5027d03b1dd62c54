/*
 * Returns a string-to-string function, the same shape ISqliteScriptCreator.CopyAndMapColumn takes
 * as its modifier.
 */
namespace App.Core.Migrations.Helper
{
    public interface IDateTimeConverter
    {
        Func<string, string> CreateDateTimeToTicksConverter();
    }
}
