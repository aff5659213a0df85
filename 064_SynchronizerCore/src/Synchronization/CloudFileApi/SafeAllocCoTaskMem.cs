using System;
using System.Runtime.InteropServices;

namespace Synchronizer.Core.Synchronization.CloudFileApi
{
    /// <summary>
    /// Owns one block of COM task memory of Size bytes; the implicit conversion hands out the raw
    /// pointer, which must not be used after Dispose.
    /// </summary>
    public class SafeAllocCoTaskMem : IDisposable
    {
        private readonly IntPtr pointer;
        public readonly int Size;

        public SafeAllocCoTaskMem(int size)
        {
            Size = size;
            this.pointer = Marshal.AllocCoTaskMem(Size);
        }

        public static implicit operator IntPtr(
          SafeAllocCoTaskMem instance)
        {
            return instance.pointer;
        }

        private bool disposedValue;
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Freed on both the Dispose and the finalizer path, since unmanaged memory is not
                // reclaimed by the GC; the flag stops a double free.
                Marshal.FreeCoTaskMem(this.pointer);

                disposedValue = true;
            }
        }

        ~SafeAllocCoTaskMem()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
