/*
 * Parses the string into a Version, which throws on null or malformed input.
 */
using System;

namespace Updater.Common.Adapter
{
  public class VersionFactory : IVersionFactory
  {
    public IVersion New(string version) => new VersionAdapter(new Version(version));
  }
}
