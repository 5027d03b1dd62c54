/*
 * Deletes the user key file userkey.k from each direct subfolder of the Data folder inside the
 * copied report folder, so that keys do not end up in the report.
 */
using Common.Adapter;
using System.IO;

namespace App.Core.ErrorReport;

public class ErrorReportSensitiveDataRemover : IErrorReportSensitiveDataRemover
{
    private readonly IDirectory _directory;
    private readonly IFile _file;

    public ErrorReportSensitiveDataRemover(IDirectory directory, IFile file)
    {
        _directory = directory;
        _file = file;
    }

    public void RemoveSensitiveData(string tempPath)
    {
        var dataFolder = Path.Combine(tempPath, "Data");
        // Only direct subfolders of Data are checked, with one key path per folder; deeper folders
        // are not searched.
        var userFolders = _directory.EnumerateDirectories(dataFolder);

        foreach (var userFolder in userFolders)
        {
            var userKeyPath = Path.Combine(userFolder, "userkey.k");
            DeleteUserKeyIfExists(userKeyPath);
        }
    }

    private void DeleteUserKeyIfExists(string userKeyPath)
    {
        if (!_file.Exists(userKeyPath))
        {
            return;
        }

        // A file that vanishes between the existence check and the delete is ignored. Any other
        // delete error propagates to the caller.
        try
        {
            _file.Delete(userKeyPath);
        }
        catch (FileNotFoundException)
        {
        }
    }
}
