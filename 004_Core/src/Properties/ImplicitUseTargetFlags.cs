using System;

namespace Core.Properties
{
  /// <summary>
  /// Specify what is considered to be used implicitly when marking
  /// type or member usage as implicit (<see cref="ImplicitUseTargetFlags"/>).
  /// </summary>
  [Flags]
  public enum ImplicitUseTargetFlags 
  {
    /// <summary>
    /// Default marks only the symbol itself, with the value 1.
    /// </summary>
    Default = Itself,

    /// <summary>
    /// The symbol itself will be considered as used.
    /// </summary>
    Itself = 1,

    /// <summary>
    /// Members of the symbols will be considered as used.
    /// </summary>
    Members = 2,

    /// <summary>
    /// The symbol and all supporting members will be considered as used.
    /// </summary>
    WithMembers = Itself | Members
  }
}
