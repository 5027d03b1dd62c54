/*
 * Button sets a message dialog can show; Ok is 0.
 */
namespace Common.Enumerations
{
    public enum MessageButtons
    {
        Ok,
        OkCancel
    }
}
