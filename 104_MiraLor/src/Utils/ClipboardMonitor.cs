using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace MiraLor.Utils
{
    /// <summary>
    /// Tells when the system clipboard's content changes: between Start and Stop a message-only window
    /// is registered as a clipboard format listener, and each WM_CLIPBOARDUPDATE raises OnClipboardChange.
    /// </summary>
    public static class ClipboardMonitor
    {
        private const int WmClipboardUpdate = 0x031D;
        private static readonly IntPtr HwndMessage = new IntPtr(-3);
        private static HwndSource hwndSource;

        public static event Action OnClipboardChange;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool AddClipboardFormatListener(IntPtr hwnd);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RemoveClipboardFormatListener(IntPtr hwnd);

        public static void Start()
        {
            if (hwndSource != null)
            {
                return;
            }

            hwndSource = new HwndSource(new HwndSourceParameters("ClipboardMonitor") { ParentWindow = HwndMessage, WindowStyle = 0 });
            hwndSource.AddHook(WndProc);
            AddClipboardFormatListener(hwndSource.Handle);
        }

        public static void Stop()
        {
            if (hwndSource == null)
            {
                return;
            }

            RemoveClipboardFormatListener(hwndSource.Handle);
            hwndSource.RemoveHook(WndProc);
            hwndSource.Dispose();
            hwndSource = null;
        }

        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WmClipboardUpdate)
            {
                OnClipboardChange?.Invoke();
            }
            return IntPtr.Zero;
        }
    }
}
