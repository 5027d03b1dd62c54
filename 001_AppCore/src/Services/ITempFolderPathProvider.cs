/*
 * Supplies the sub path used for the .NET temp folder.
 */
namespace App.Core.Services;

public interface ITempFolderPathProvider
{
    string DotNetTempFolderSubPath { get; }
}
