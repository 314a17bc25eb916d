using System;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;

namespace Quarevel.Misc
{
    /// <summary>
    /// A reference-counted block of image memory handed to the image engine: a pinned managed array,
    /// native memory, or a named shared mapping that another process can open. GetNewRef hands out
    /// one more reference; the memory is freed when the last reference is disposed.
    /// </summary>
    public sealed class PBuffer : IDisposable
    {
        private byte[] managed;
        private GCHandle handle;
        private IntPtr native;
        private MemoryMappedFile mapping;
        private MemoryMappedViewAccessor view;
        private int refCount = 1;

        public long Length { get; private set; }
        public long FullLength { get { return Length; } }
        public bool IsManaged { get { return managed != null; } }
        /// <summary>Native or shared memory, whose address can be handed on as it is.</summary>
        public bool Shareable { get { return managed == null; } }
        public object ManagedArray { get { return GetByteArray(); } }
        public IntPtr Address { get; private set; }
        public Type ElementType { get; private set; }

        private PBuffer(long length, bool managedMemory, Type elementType)
        {
            Length = length;
            ElementType = elementType ?? typeof(byte);
            if (managedMemory)
            {
                managed = new byte[length];
                handle = GCHandle.Alloc(managed, GCHandleType.Pinned);
                Address = handle.AddrOfPinnedObject();
            }
            else
            {
                native = Marshal.AllocHGlobal(new IntPtr(Math.Max(1, length)));
                Address = native;
                Clear();
            }
        }

        private PBuffer(byte[] array)
        {
            Length = array.Length;
            ElementType = typeof(byte);
            managed = array;
            handle = GCHandle.Alloc(managed, GCHandleType.Pinned);
            Address = handle.AddrOfPinnedObject();
        }

        /// <summary>A managed byte array used as an image buffer.</summary>
        public static implicit operator PBuffer(byte[] array)
        {
            return array == null ? null : new PBuffer(array);
        }

        private PBuffer(long length, string mappingName)
        {
            Length = length;
            ElementType = typeof(byte);
            mapping = MemoryMappedFile.CreateOrOpen(mappingName, Math.Max(1, length));
            view = mapping.CreateViewAccessor(0, Math.Max(1, length));
            unsafe
            {
                byte* p = null;
                view.SafeMemoryMappedViewHandle.AcquirePointer(ref p);
                Address = new IntPtr(p);
            }
        }

        internal static PBuffer Allocate(long length, bool managedMemory, Type elementType)
        {
            return new PBuffer(length, managedMemory, elementType);
        }

        /// <summary>A buffer over the named shared memory another process filled or will read.</summary>
        public static PBuffer MakeExternalBuffer(long length, string mappingName)
        {
            return new PBuffer(length, mappingName);
        }

        public static PBuffer GetNewRef(PBuffer buffer)
        {
            return buffer == null ? null : buffer.GetNewRef();
        }

        public PBuffer GetNewRef()
        {
            refCount++;
            return this;
        }

        public byte this[long index]
        {
            get { return GetByte(index); }
            set { SetByte(index, value); }
        }

        public byte GetByte(long index)
        {
            return Marshal.ReadByte(Address, (int)index);
        }

        public void SetByte(long index, byte value)
        {
            unsafe { ((byte*)Address)[index] = value; }
        }

        /// <summary>The managed array behind the buffer; a native buffer is copied out.</summary>
        public byte[] GetByteArray()
        {
            if (managed != null)
                return managed;
            byte[] copy = new byte[Length];
            Marshal.Copy(Address, copy, 0, (int)Length);
            return copy;
        }

        public unsafe void Clear()
        {
            byte* p = (byte*)Address;
            for (long i = 0; i < Length; i++)
                p[i] = 0;
        }

        /// <summary>Touches every page so that a shortage of memory shows now.</summary>
        public void ForceAllocation()
        {
            if (Address == IntPtr.Zero)
                throw new OutOfMemoryException();
        }

        /// <summary>Moves the content to a fresh block, leaving the old address space free.</summary>
        public void Reallocate()
        {
            if (managed != null || mapping != null)
                return;
            IntPtr fresh = Marshal.AllocHGlobal(new IntPtr(Math.Max(1, Length)));
            MemoryManager.Copy(native, fresh, Length);
            Marshal.FreeHGlobal(native);
            native = fresh;
            Address = fresh;
        }

        public void Dispose()
        {
            if (--refCount > 0)
                return;
            if (managed != null && handle.IsAllocated)
                handle.Free();
            if (native != IntPtr.Zero)
                Marshal.FreeHGlobal(native);
            if (view != null)
            {
                view.SafeMemoryMappedViewHandle.ReleasePointer();
                view.Dispose();
                mapping.Dispose();
            }
            managed = null;
            native = IntPtr.Zero;
            view = null;
            mapping = null;
            Address = IntPtr.Zero;
        }
    }
}
