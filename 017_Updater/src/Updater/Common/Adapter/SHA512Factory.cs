/*
 * Each call creates a new SHA512 instance, which the caller disposes.
 */
using System.Security.Cryptography;

namespace Updater.Common.Adapter
{
  public class SHA512Factory : ISHA512Factory
  {
    public ISHA512 Create() => new SHA512Adapter(SHA512.Create());
  }
}
