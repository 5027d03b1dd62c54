/*
 * Declares two delegates: a parameterless API-available callback and a file-copied handler taking
 * sender and FileCopiedEventArgs.
 */
namespace Core.Services
{
    public delegate void ApiAvailableHandler();

    public delegate void FileCopiedEventHandler(object sender, FileCopiedEventArgs e);
}
