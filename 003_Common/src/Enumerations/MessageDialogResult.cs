/*
 * Which button closed a dialog; Ok is 0, the default.
 */
namespace Common.Enumerations
{
    public enum MessageDialogResult
    {
        Ok,
        Cancel
    }
}
