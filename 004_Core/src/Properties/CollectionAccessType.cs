using System;

namespace Core.Properties
{
  /// <summary>
  /// Specifies what is done with a collection object.
  /// </summary>
  [Flags]
  public enum CollectionAccessType 
  {
    /// <summary>
    /// Nothing is done with the collection.
    /// </summary>
    None = 0,

    /// <summary>
    /// Only the collection's size/count is evaluated.
    /// </summary>
    Read = 1,

    /// <summary>
    /// The collection's members are accessed.
    /// </summary>
    ModifyExistingContent = 2,

    /// <summary>
    /// The collection's content declaration or initialization.
    /// </summary>
    /// <remarks>
    /// This is a flags enumeration and thus it is not the
    /// inverse of <see cref="Read"/> and <see cref="ModifyExistingContent"/>.
    /// </remarks>
    UpdatedContent = ModifyExistingContent|4
  }
}
