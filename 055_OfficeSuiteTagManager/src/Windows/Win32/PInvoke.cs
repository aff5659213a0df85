using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32;

/// <summary>
/// The kernel32 imports that the suite calls.
/// </summary>
internal static partial class PInvoke
{
    [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
    private static extern WAIT_EVENT WaitForSingleObject(HANDLE hHandle, uint dwMilliseconds);

    /// <summary>
    /// Waits on the handle, which is kept alive for the length of the wait.
    /// </summary>
    internal static WAIT_EVENT WaitForSingleObject(SafeHandle hHandle, uint dwMilliseconds)
    {
        bool added = false;
        try
        {
            hHandle.DangerousAddRef(ref added);
            return WaitForSingleObject((HANDLE)hHandle.DangerousGetHandle(), dwMilliseconds);
        }
        finally
        {
            if (added)
            {
                hHandle.DangerousRelease();
            }
        }
    }
}
