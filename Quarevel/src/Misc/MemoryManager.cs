/*
 * Hands out PBuffer blocks of either native or managed memory, chooses between the two by size,
 * and copies bytes between buffers by raw address. A native request that runs out of memory forces
 * a full garbage collection and is tried once more. A clone keeps the source's kind of memory.
 * Every copy goes through one pointer copy, so all offsets and lengths are counted in bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace Quarevel.Misc
{
    /// <summary>
    /// Allocates and copies the image buffers (PBuffer) the processing code works on.
    /// </summary>
    public static class MemoryManager
    {
        /// <summary>Native memory, zeroed.</summary>
        public static PBuffer AllocMem(long size)
        {
            return AllocMem(size, false);
        }

        public static PBuffer AllocMem(long size, bool aligned)
        {
            // The first OutOfMemoryException leads to a collection, then exactly one retry with
            // the same arguments; if the retry fails too, the exception reaches the caller.
            try
            {
                return PBuffer.Allocate(size, false, typeof(byte));
            }
            catch (OutOfMemoryException)
            {
                ClearMemAddressSpace();
                return PBuffer.Allocate(size, false, typeof(byte));
            }
        }

        public static PBuffer AllocMem(Type elementType, long size, bool aligned)
        {
            return PBuffer.Allocate(size, false, elementType);
        }

        /// <summary>The best kind of memory for a buffer of this size: managed while small.</summary>
        public static PBuffer AllocOptimal(long size)
        {
            // The cut-off is strict: a size of 79999 gets a managed byte buffer, while 80000 and
            // above get native memory through AllocMem, with its retry.
            return size < 80000 ? AllocManaged(typeof(byte), size) : AllocMem(size);
        }

        /// <summary>As AllocOptimal; a shareable buffer is always native memory.</summary>
        public static PBuffer AllocOptimal(long size, bool shareable)
        {
            return shareable ? AllocMem(size) : AllocOptimal(size);
        }

        public static PBuffer AllocManaged(Type elementType, long size)
        {
            return PBuffer.Allocate(size, true, elementType);
        }

        public static PBuffer ClonePBuffer(PBuffer source)
        {
            if (source == null)
                return null;
            // Only a managed source gets a managed copy of the same element type; any other source
            // is copied into native memory.
            PBuffer copy = source.IsManaged ? AllocManaged(source.ElementType, source.Length) : AllocMem(source.Length);
            // The same Length value is the allocation size and the number of bytes copied,
            // starting at each buffer's first address.
            Copy(source.Address, copy.Address, source.Length);
            return copy;
        }

        public static void CopyPBuffer(PBuffer source, long sourceOffset, PBuffer destination, long destinationOffset, long length)
        {
            // Offsets are added to the raw addresses as bytes, so offset plus length must stay
            // inside both buffers.
            Copy(new IntPtr(source.Address.ToInt64() + sourceOffset), new IntPtr(destination.Address.ToInt64() + destinationOffset), length);
        }

        public static void FreeMem(PBuffer buffer)
        {
            // A null buffer is ignored, so callers may free a buffer that was never allocated.
            if (buffer != null)
                buffer.Dispose();
        }

        public static void ClearMemAddressSpace()
        {
            // Waiting for finalizers after the collection lets any native memory that those
            // finalizers release come back before the caller retries.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        internal static unsafe void Copy(IntPtr source, IntPtr destination, long length)
        {
            // The destination size is the length itself, so exactly length bytes are copied;
            // overlapping ranges are copied as if the source went through a temporary first.
            Buffer.MemoryCopy((void*)source, (void*)destination, length, length);
        }
    }
}
