/*
 * Waits on a WaitHandle with a timeout. On an STA thread it calls Win32 WaitForSingleObject
 * directly instead of WaitOne, which would pump COM messages there. It returns true when the
 * handle is signalled and false on timeout.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Windows.Win32;
using Windows.Win32.Foundation;

namespace OfficeSuite.TagManager.Threading;

internal static class BlockingWait
{
    internal static bool WaitWithoutPumping(WaitHandle handle, TimeSpan timeout)
    {
        ArgumentNullException.ThrowIfNull(handle);

        long milliseconds = (long)timeout.TotalMilliseconds;

        // -1 ms means infinite. uint.MaxValue is excluded because Win32 reads it as INFINITE, so
        // the finite maximum is 4294967294.
        if (milliseconds is < -1 or >= uint.MaxValue)
        {
            throw new ArgumentOutOfRangeException(
                nameof(timeout),
                timeout,
                "The timeout must be infinite or between zero and 4294967294 ms.");
        }

        if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
        {
            return handle.WaitOne(timeout);
        }

        // The unchecked cast turns -1 into 0xFFFFFFFF, which is Win32's INFINITE.
        WAIT_EVENT result = PInvoke.WaitForSingleObject(
            (Microsoft.Win32.SafeHandles.SafeWaitHandle)handle.SafeWaitHandle,
            unchecked((uint)milliseconds));

        // An abandoned mutex counts as acquired; any other result throws.
        return result switch
        {
            WAIT_EVENT.WAIT_OBJECT_0 or WAIT_EVENT.WAIT_ABANDONED => true,
            WAIT_EVENT.WAIT_TIMEOUT => false,
            _ => throw new System.ComponentModel.Win32Exception(
                Marshal.GetLastWin32Error()),
        };
    }
}
