/*
 * Direction of a pending transfer; None is 0, the default.
 */
namespace Common.Enumerations
{
    public enum PendingTransferState
    {
        None,
        Download,
        Upload
    }
}
