/*
 * Declares a true-or-false check on a certificate subject string.
 */
namespace Updater.Common.Services
{
  public interface ISignatureSubjectValidator
  {
    bool Validate(string subject);
  }
}
