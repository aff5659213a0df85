/*
 * Wraps a WPF window as an IWindow so callers can restore, focus or close it without depending on
 * the Window type.
 */
using System.Windows;

namespace SynchronizerApp.DialogServices
{
    public class WindowWrapper : IWindow
    {
        private readonly Window window;

        public WindowWrapper(Window window)
        {
            this.window = window;
        }

        public void BringWindowToFront()
        {
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }

            window.Activate();
            // Turning Topmost on and then off lifts the window above others without leaving it
            // pinned there.
            window.Topmost = true;
            window.Topmost = false;
            window.Focus();
        }

        public void Close()
        {
            window.Close();
        }
    }
}
