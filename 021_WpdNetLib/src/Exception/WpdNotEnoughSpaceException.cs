/*
 * Wraps a given exception as the cause under a fixed not-enough-disk-space message.
 */
namespace WpdNet.Lib.Exception
{
    [System.Serializable]
    public class WpdNotEnoughSpaceException : System.Exception
    {
        public WpdNotEnoughSpaceException(System.Exception exception) : base("Not enough disk space for the file from the device", exception)
        {
        }
    }
}
