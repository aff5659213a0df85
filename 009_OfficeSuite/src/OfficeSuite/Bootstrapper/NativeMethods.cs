using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace OfficeSuite.Bootstrapper;

/// <summary>
/// Provides native Windows API methods for process and DPI awareness management.
/// </summary>
/// <remarks>This class exposes static methods that wrap or simplify calls to user32 and kernel32 APIs, enabling
/// retrieval of executable file paths and configuration of thread-level DPI awareness. All methods are intended for
/// internal use and may throw Win32Exception if a native call fails. This class cannot be instantiated.</remarks>
internal sealed class NativeMethods
{
    /// <summary>
    /// The return value, the previous context, is ignored, and failures are not reported.
    /// </summary>
    [DllImport("user32.dll", SetLastError = false)]
    private static extern IntPtr SetThreadDpiAwarenessContext(IntPtr dpiContext);

    /// <summary>
    /// The pseudo-handle value -4 is DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2 from the Windows
    /// headers.
    /// </summary>
    private static readonly IntPtr DpiAwarenessContextPerMonitorAwareV2 = new(-4);
    /// <summary>
    /// This is a buffer size in characters, larger than the classic 260-character MAX_PATH, so that
    /// long paths fit.
    /// </summary>
    private static readonly int MAX_PATH = 4096;
    private static readonly int ERROR_SUCCESS = 0;

    /// <summary>
    /// The private constructor prevents instances. Every member is static.
    /// </summary>
    private NativeMethods()
    {
    }

    /// <summary>
    /// Retrieves the full path of the executable file for the current process.
    /// </summary>
    /// <returns>A string containing the fully qualified path of the executable file that started this process.</returns>
    /// <exception cref="Win32Exception">Thrown if the native call to retrieve the executable file name fails.</exception>
    internal static string GetExecutableFileName()
    {
        // Capacity and nSize must stay equal. Otherwise the native call could write past the
        // buffer, or the truncation check below would fail.
        var stringBuilder = new StringBuilder(MAX_PATH);
        var result = GetModuleFileName(IntPtr.Zero, stringBuilder, MAX_PATH);
        // A return value equal to the buffer size means the path was truncated, and zero means the
        // call failed. Either case is an error only when the last error is nonzero.
        if (result == MAX_PATH || result == 0) // path too long or other error
        {
            var error = Marshal.GetLastWin32Error();
            // It's a known issue: If the function fails because lpFilename is not large enough to hold the full module name, the function returns lpSize and sets the last error to ERROR_INSUFFICIENT_BUFFER.
            if (error != ERROR_SUCCESS) throw new Win32Exception(error);
        }

        // When the path is truncated and no error code is set, the truncated path is returned.
        return stringBuilder.ToString();
    }

    /// <summary>
    /// This affects only the calling thread, so it must run on the thread that creates the UI.
    /// </summary>
    internal static void UsePerMonitorDpiAwarenessOnThisThread()
    {
        SetThreadDpiAwarenessContext(DpiAwarenessContextPerMonitorAwareV2);
    }

    /// <summary>
    /// Retrieves the fully qualified path of the executable file that contains the specified module.
    /// </summary>
    /// <remarks>If the buffer is too small to contain the entire path, the path will be truncated. The
    /// caller can check the return value against the buffer size to determine if truncation occurred.</remarks>
    /// <param name="hModule">A handle to the module whose file name is to be retrieved. If set to IntPtr.Zero, the function retrieves the
    /// path of the executable file of the current process.</param>
    /// <param name="lpFilename">A StringBuilder that receives the fully qualified path of the module. The buffer must be large enough to hold
    /// the path.</param>
    /// <param name="nSize">The maximum number of characters that can be stored in the buffer pointed to by lpFilename.</param>
    /// <returns>The length of the string copied to lpFilename, in characters, not including the terminating null character.
    /// If the path is longer than nSize, the string is truncated and ERROR_INSUFFICIENT_BUFFER is set.</returns>
    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern uint GetModuleFileName([In] IntPtr hModule, [Out] StringBuilder lpFilename, [In] [MarshalAs(UnmanagedType.U4)] int nSize);
}
