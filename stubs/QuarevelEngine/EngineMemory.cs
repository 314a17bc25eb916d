// Stand-in for the memory access of the native image libraries: pointers into image buffers
// and the check that a block of rows lies inside one.
using System;
using Quarevel.Misc;

namespace Quarevel.Engine
{
    internal static class EngineMemory
    {
        public static unsafe byte* At(PBuffer buffer, long offset)
        {
            return (byte*)buffer.Address + offset;
        }

        /// <summary>Copies count bytes; the blocks may overlap.</summary>
        public static unsafe void Move(byte* source, byte* dest, long count)
        {
            long gap = dest > source ? dest - source : source - dest;
            if (gap >= count)
                Buffer.MemoryCopy(source, dest, count, count);
            else if (dest > source)
            {
                for (long end = count; end > 0; end -= gap)
                {
                    long length = Math.Min(gap, end);
                    Buffer.MemoryCopy(source + end - length, dest + end - length, length, length);
                }
            }
            else if (gap > 0)
            {
                for (long start = 0; start < count; start += gap)
                {
                    long length = Math.Min(gap, count - start);
                    Buffer.MemoryCopy(source + start, dest + start, length, length);
                }
            }
        }

        /// <summary>True when height rows of rowBytes bytes, stride bytes apart, fit in the buffer from offset.</summary>
        public static bool Fits(PBuffer buffer, long offset, long stride, int height, long rowBytes)
        {
            return buffer != null && offset >= 0 && height > 0 && rowBytes >= 0 && offset + stride * (height - 1) + rowBytes <= buffer.Length;
        }
    }
}
