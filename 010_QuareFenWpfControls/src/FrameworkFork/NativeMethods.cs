using System;
using System.Runtime.InteropServices;

namespace QuareFen.Wpf.Windows.FrameworkFork
{
    /// <summary>
    /// A rectangle in device pixels, as the window manager takes and gives it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public RECT(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    /// <summary>
    /// SetWindowPos flags: which of the position, size and stacking order a call leaves alone.
    /// </summary>
    [Flags]
    public enum SWP : uint
    {
        NOSIZE = 0x0001,
        NOMOVE = 0x0002,
        NOZORDER = 0x0004,
        NOACTIVATE = 0x0010
    }

    /// <summary>
    /// The window manager's calls that the popups place themselves with.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// A monitor's whole area and its work area (without the taskbar), in device pixels.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 4)]
        public class MONITORINFOEX
        {
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFOEX));
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] szDevice = new char[32];
        }

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, SWP flags);
    }

    /// <summary>
    /// The monitor look-ups of the popups' placement.
    /// </summary>
    public static class SafeNativeMethods
    {
        /// <summary>
        /// The monitor that holds most of the rectangle; flags 2 falls back to the nearest one.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromRect(ref RECT rect, int flags);

        /// <summary>
        /// False when the monitor's areas cannot be read.
        /// </summary>
        public static bool TryGetMonitorInfo(HandleRef hMonitor, NativeMethods.MONITORINFOEX info)
        {
            return GetMonitorInfo(hMonitor, info);
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetMonitorInfo(HandleRef hMonitor, [In, Out] NativeMethods.MONITORINFOEX info);
    }
}
