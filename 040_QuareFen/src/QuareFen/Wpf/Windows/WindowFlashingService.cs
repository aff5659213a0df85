using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace QuareFen.Wpf.Windows
{
    /// <summary>
    /// Flashes the application's active window (else its main window) in the taskbar the given
    /// number of times, through FlashWindowEx; without a window nothing happens.
    /// </summary>
    public class WindowFlashingService : IWindowFlashingService
    {
        private const uint FlashAll = 3;

        public void Flash(int count)
        {
            Window window = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive)
                ?? Application.Current?.MainWindow;
            IntPtr handle = window == null ? IntPtr.Zero : new WindowInteropHelper(window).Handle;
            if (handle == IntPtr.Zero)
            {
                return;
            }

            var info = new FlashWindowInfo
            {
                Size = (uint)Marshal.SizeOf(typeof(FlashWindowInfo)),
                Window = handle,
                Flags = FlashAll,
                Count = (uint)Math.Max(count, 0),
            };
            FlashWindowEx(ref info);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct FlashWindowInfo
        {
            public uint Size;
            public IntPtr Window;
            public uint Flags;
            public uint Count;
            public uint Timeout;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FlashWindowEx(ref FlashWindowInfo info);
    }
}
