/*
 * Opens a path through the cloud files API with an oplock and exposes an ordinary Win32 handle
 * taken from the protected handle. Construction runs three steps: open, add a reference, fetch the
 * Win32 handle. Each failure undoes the earlier steps before throwing. Dispose releases the
 * reference and then closes the protected handle.
 */
using Synchronizer.FileSystem.Extensions.DosDevicePath;
using System;
using Vanara.PInvoke;

using static Vanara.PInvoke.CldApi;
using static Vanara.PInvoke.Kernel32;

namespace Synchronizer.Core.Synchronization.CloudFileApi
{
    public class SafeOpenWithOplock : IDisposable
    {
        /// <summary>
        /// Owns the protected handle; the reference taken in the constructor must be released on it
        /// before it is closed.
        /// </summary>
        private SafeHCFFILE hcffile;
        /// <summary>
        /// Borrowed from hcffile rather than owned: valid only while the reference is held, so it
        /// must not be used after Dispose.
        /// </summary>
        private HFILE win32Handle;
        private bool disposed;

        internal SafeOpenWithOplock(string path)
        {
            // ThrowIfFailed turns a failing HRESULT into an exception, so nothing below runs
            // without an open handle.
            HRESULT hr = CfOpenFileWithOplock(path.ToDosDevicePath(), CF_OPEN_FILE_FLAGS.CF_OPEN_FILE_FLAG_FOREGROUND, out hcffile);
            if (!hr.Succeeded)
            {
                hr.ThrowIfFailed();
            }

            // The reference must be taken before the Win32 handle is read; the protected handle is
            // closed on this failure path.
            if (!CfReferenceProtectedHandle(hcffile))
            {
                var error = GetLastError();
                hcffile.Dispose();
                var errorMsg = $"Could not open handle for directory: {path} with error {error}";
                throw error.GetException(errorMsg);
            }

            this.win32Handle = CfGetWin32HandleFromProtectedHandle(hcffile);
            if (win32Handle.IsInvalid)
            {
                var error = GetLastError();
                CfReleaseProtectedHandle(hcffile);
                hcffile.Dispose();
                var errorMsg = $"Could not open handle for file: {path} with error {error}";
                throw error.GetException(errorMsg);
            }
        }

        public HFILE Win32Handle => win32Handle;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (hcffile != null && !hcffile.IsInvalid)
                    {
                        CfReleaseProtectedHandle(hcffile);
                        hcffile.Dispose();
                    }
                }

                disposed = true;
            }
        }
    }
}
