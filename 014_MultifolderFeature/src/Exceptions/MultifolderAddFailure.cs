/*
 * Exception for a failed multifolder add that adds nothing to the base Exception.
 */
namespace MultifolderFeature.Exceptions;

public class MultifolderAddFailure : Exception
{
}
