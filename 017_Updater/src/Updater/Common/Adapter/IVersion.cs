/*
 * Declares a comparable wrapper around an underlying System.Version instance.
 */
using System;

namespace Updater.Common.Adapter
{
  public interface IVersion : IComparable
  {
    Version Instance { get; }
  }
}
