/*
 * Carries the outcome of a copy, where Success is set true once the copy completes.
 */
namespace WpdNet.Lib.Services
{
    public class DeviceTransferorResult
    {
        public bool Success { get; set; }
    }
}
