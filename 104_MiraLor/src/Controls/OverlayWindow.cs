using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using QuareFen.ScreenRecording;

namespace MiraLor.Controls
{
    /// <summary>
    /// A borderless, transparent window kept out of the taskbar that lies over an area of the screen:
    /// the base of the recorder's frame, countdown and toolbar.
    /// </summary>
    public class OverlayWindow : Window
    {
        protected const int WsExNoActivate = 0x08000000;
        private const int GwlExStyle = -20;

        public OverlayWindow()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ShowInTaskbar = false;
            ResizeMode = ResizeMode.NoResize;
        }

        /// <summary>
        /// Places the window exactly over <paramref name="area"/>.
        /// </summary>
        public void Cover(ScreenArea area)
        {
            Rect bounds = ToDeviceIndependent(area);
            Left = bounds.Left;
            Top = bounds.Top;
            Width = bounds.Width;
            Height = bounds.Height;
        }

        /// <summary>
        /// The area, given in device pixels, in the device-independent units of Left, Top, Width and Height.
        /// </summary>
        protected Rect ToDeviceIndependent(ScreenArea area)
        {
            DpiScale dpi = VisualTreeHelper.GetDpi(this);
            return new Rect(area.Left / dpi.DpiScaleX, area.Top / dpi.DpiScaleY,
                area.Width / dpi.DpiScaleX, area.Height / dpi.DpiScaleY);
        }

        /// <summary>
        /// Adds the given WS_EX_ styles to the window's native handle, which must exist.
        /// </summary>
        protected void AddExtendedStyle(int style)
        {
            IntPtr handle = new WindowInteropHelper(this).Handle;
            SetWindowLong(handle, GwlExStyle, GetWindowLong(handle, GwlExStyle) | style);
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    }
}
