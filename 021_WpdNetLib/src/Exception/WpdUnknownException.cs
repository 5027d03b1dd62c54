/*
 * Wraps a given exception as the cause under a fixed device-operation-failed message.
 */
namespace WpdNet.Lib.Exception
{
    [System.Serializable]
    public class WpdUnknownException : System.Exception
    {
        public WpdUnknownException(System.Exception exception) : base("The device operation failed", exception)
        {
        }
    }
}
