/*
 * Declares a true-or-false signature check for the file at a path.
 */
namespace Updater.Common.Services
{
  public interface ISignatureValidator
  {
    bool Validate(string path);
  }
}
