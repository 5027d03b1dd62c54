using System;

namespace Updater.Common.Adapter
{
  /// <summary>
  /// Compares by the wrapped Version; another IVersion is compared by its Instance.
  /// </summary>
  public class VersionAdapter : IVersion
  {
    public VersionAdapter(Version instance)
    {
      Instance = instance;
    }

    public Version Instance { get; }

    public int CompareTo(object obj) => Instance.CompareTo(obj is IVersion other ? other.Instance : obj);

    public override string ToString() => Instance.ToString();
  }
}
