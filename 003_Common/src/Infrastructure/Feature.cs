/*
 * Toggleable features numbered 0 to 2, with None as 0.
 */
namespace Common.Infrastructure
{
    public enum Feature
    {
        None = 0,
        ErrorReporting = 1,
        DeleteDb = 2
    }
}
