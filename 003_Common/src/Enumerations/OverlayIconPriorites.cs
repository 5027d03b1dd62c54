/*
 * Failed is 0, ToSync 1 and InSync 2, so comparing the ints orders them.
 */
namespace Common.Enumerations
{
    public enum OverlayIconPriorites : int
    {
        Failed = 0,
        ToSync,
        InSync
    }
}
