/*
 * Wraps Buffer.BlockCopy for faking; offsets and count are in bytes, not elements.
 */
namespace Common.Adapter;

public class BufferAdapter : IBuffer
{
    public void BlockCopy(Array src, int srcOffset, Array dst, int dstOffset, int count)
    {
        Buffer.BlockCopy(src, srcOffset, dst, dstOffset, count);
    }
}
