/*
 * Signals a device that is not connected, carrying a fixed message and, optionally, the exception
 * that caused it.
 */
namespace WpdNet.Lib.Exception
{
    [System.Serializable]
    public class WpdNotConnectedException : System.Exception
    {
        public WpdNotConnectedException() : base("The device is not connected")
        {
        }

        public WpdNotConnectedException(System.Exception exception) : base("The device is not connected", exception)
        {
        }
    }
}
