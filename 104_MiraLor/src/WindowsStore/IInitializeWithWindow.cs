/*
 * Declares the Windows COM interface that passes an owner window handle to an object before use.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraLor.WindowsStore
{
    [ComImport]
    [Guid("3E68D4BD-7135-4D10-8018-9FB6D9F33FA1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInitializeWithWindow
    {
        void Initialize(IntPtr hwnd);
    }
}
