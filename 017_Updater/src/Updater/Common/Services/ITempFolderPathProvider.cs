/*
 * Declares supplying the temporary folder path through a parameterless method.
 */
namespace Updater.Common.Services
{
  public interface ITempFolderPathProvider
  {
    string GetTempFolderPath();
  }
}
