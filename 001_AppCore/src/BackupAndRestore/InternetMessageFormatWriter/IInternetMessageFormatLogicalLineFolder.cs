/*
 * Applies line folding to the logical lines of a text and returns the folded result.
 */
namespace App.Core.BackupAndRestore.InternetMessageFormatWriter
{
    public interface IInternetMessageFormatLogicalLineFolder
    {
        string FoldLogicalLines(string contents);
    }
}
