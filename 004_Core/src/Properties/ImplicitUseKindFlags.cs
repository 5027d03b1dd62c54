using System;

namespace Core.Properties
{
  /// <summary>
  /// Specify what is considered to be used implicitly when marking
  /// type or member usage as implicit (<see cref="ImplicitUseTargetFlags"/>).
  /// </summary>
  [Flags]
  public enum ImplicitUseKindFlags 
  {
    /// <summary>
    /// Default is the combination of Access, Assign and fixed-signature instantiation, which is 1 |
    /// 2 | 4 = 7.
    /// </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

    /// <summary>
    /// Only entity marked with attribute considered used.
    /// </summary>
    Access = 1,

    /// <summary>
    /// Indicates implicit assignment to a writable member.
    /// </summary>
    Assign = 2,

    /// <summary>
    /// Indicates implicit instantiation of a type with fixed constructor signature.
    /// That means any unused constructor parameters will not be reported as such.
    /// </summary>
    InstantiatedWithFixedConstructorSignature = 4,
        

    /// <summary>
    /// Indicates implicit instantiation of a type.
    /// </summary>
    InstantiatedNoFixedConstructorSignature = 8
  }

}
