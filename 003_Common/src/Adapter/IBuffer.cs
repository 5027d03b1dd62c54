using System;

namespace Common.Adapter
{
    /// <summary>
    /// Mimic the System.Buffer static class. Needed for Moq to be able to Verify that a Buffer method was called.
    /// </summary>
    public interface IBuffer
    {
        /// <summary>
        /// Offsets and count are in bytes, not in array elements.
        /// </summary>
        void BlockCopy(Array src, int srcOffset, Array dst, int dstOffset, int count);
    }
}
