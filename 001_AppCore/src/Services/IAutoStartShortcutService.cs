/*
 * Takes an executable's full path and returns nothing.
 */
namespace App.Core.Services
{
    public interface IAutoStartShortcutService
    {
        void CreateAutoStartShortcut(string executableFullPath);
    }
}
