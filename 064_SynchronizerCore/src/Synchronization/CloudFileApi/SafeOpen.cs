/*
 * Opens an existing file through its DOS device path with no data access and no sharing, holding
 * the handle until disposal. A failed open throws an exception built from the Win32 last error and
 * naming the path.
 */
using Synchronizer.FileSystem.Extensions.DosDevicePath;

using System;
using System.IO;

using Vanara.PInvoke;

using static Vanara.PInvoke.Kernel32;

namespace Synchronizer.Core.Synchronization.CloudFileApi
{
    internal class SafeOpen : IDisposable
    {
        private bool disposed;

        private SafeHFILE handle;

        public SafeOpen(string path)
        {
            // With sharing None, other opens of the file fail while this handle lives;
            // FileMode.Open fails if the path does not exist.
            handle = CreateFile(path.ToDosDevicePath(), FileAccess.NoAccess, FileShare.None, null, FileMode.Open, FileFlagsAndAttributes.FILE_ATTRIBUTE_NORMAL);
            if (handle.IsInvalid)
            {
                var error = GetLastError();
                var errorMsg = $"Could not open handle for file: {path} with error {error}";
                throw error.GetException(errorMsg);
            }
        }

        public SafeHFILE Win32Handle => handle;


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the first call closes the handle; later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (handle != null)
                    {
                        handle.Dispose();
                    }
                }

                disposed = true;
            }
        }

    }
}
