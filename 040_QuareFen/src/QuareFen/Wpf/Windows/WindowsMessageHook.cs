using System;
using System.Collections.Generic;
using System.Windows.Interop;
using QuareFen.Windows;

namespace QuareFen.Wpf.Windows
{
    /// <summary>
    /// Receives the messages on a hidden top-level window of the UI thread (a message-only window
    /// would miss the broadcasts, such as WM_ENDSESSION) and passes each to the registered handlers
    /// in turn; the last handler's result is the message's result.
    /// </summary>
    public class WindowsMessageHook : IWindowsMessageHook, IDisposable
    {
        private readonly List<IWindowsMessageHandler> handlers = new List<IWindowsMessageHandler>();
        private HwndSource source;

        public void RegisterHandler(IWindowsMessageHandler handler)
        {
            lock (handlers)
            {
                handlers.Add(handler);
            }
        }

        public void Start()
        {
            if (source != null)
            {
                return;
            }

            source = new HwndSource(new HwndSourceParameters(nameof(WindowsMessageHook)) { WindowStyle = 0, Width = 0, Height = 0 });
            source.AddHook(WndProc);
        }

        public void Dispose()
        {
            source?.RemoveHook(WndProc);
            source?.Dispose();
            source = null;
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            IWindowsMessageHandler[] current;
            lock (handlers)
            {
                current = handlers.ToArray();
            }

            IntPtr result = IntPtr.Zero;
            foreach (IWindowsMessageHandler handler in current)
            {
                result = handler.HandleMessage(hwnd, msg, wParam, lParam, handled);
            }

            return result;
        }
    }
}
