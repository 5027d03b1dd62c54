/*
 * Names the multifolder operation, add or remove, that a failure report refers to.
 */
namespace MultifolderFeature.Exceptions;

public enum MultifolderOperation
{
    Add,
    Remove
}
