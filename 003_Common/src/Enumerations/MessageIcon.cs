/*
 * Icon kind for a message; Information is 0, the default.
 */
namespace Common.Enumerations
{
    public enum MessageIcon
    {
        Information,
        Exclamation,
        Error,
        Warning
    }
}
