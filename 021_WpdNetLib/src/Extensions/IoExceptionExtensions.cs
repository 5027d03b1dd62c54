/*
 * Tells whether an IOException came from a full disk by comparing its HResult with two fixed
 * codes; any other HResult gives false.
 */
using System.IO;

namespace WpdNet.Lib.Extensions
{
    public static class IoExceptionExtensions
    {
        private const int HandleDiskFullHResult = -2147024857;
        private const int DiskFullHResult = -2147024784;

        public static bool IsInsufficientDiskSpace(this IOException exception)
        {
            return exception.HResult == HandleDiskFullHResult 
                || exception.HResult == DiskFullHResult;
        }
    }
}
