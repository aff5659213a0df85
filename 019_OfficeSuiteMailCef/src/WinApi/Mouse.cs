/*
 * Win32 helpers that set the standard arrow cursor and raise the cursor display count so that a
 * hidden pointer shows again.
 */
using System;
using System.Runtime.InteropServices;

namespace OfficeSuite.Mail.Cef.WinApi;

public static class Mouse
{
    [DllImport("User32.dll")]
    private static extern int ShowCursor(bool bShow);

    [DllImport("user32.dll")]
    static extern IntPtr LoadCursor(IntPtr hInstance, Int32 lpCursorName);

    [DllImport("user32.dll")]
    public static extern IntPtr SetCursor(IntPtr handle);

    public static void ShowCursor()
    {
        const Int32 IDC_ARROW = 32512;
        var curArrow = Mouse.LoadCursor(IntPtr.Zero, IDC_ARROW);
        Mouse.SetCursor(curArrow);

        // ShowCursor(true) increments the display count by one; the pointer shows only while the
        // count is zero or above.
        Mouse.ShowCursor(true);
    }
}
