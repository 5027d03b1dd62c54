namespace Core.Properties
{
  /// <summary>
  /// Indicates the type of parameter assertion to use with assertion library 
  /// attributes.
  /// </summary>
  public enum AssertionConditionType
  {
    /// <summary>
    /// Explicit values keep the numbering stable if members are reordered.
    /// </summary>
    IS_TRUE = 0,
    IS_FALSE = 1,
    IS_NULL = 2,
    IS_NOT_NULL = 3
  }
}
