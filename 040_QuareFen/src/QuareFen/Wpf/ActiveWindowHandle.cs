using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Wpf
{
    /// <summary>
    /// The handle of the application's active window, else of its main window; zero without a window.
    /// </summary>
    public class ActiveWindowHandle : IOwnerWindowHandle
    {
        public nint Get()
        {
            Window window = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive)
                ?? Application.Current?.MainWindow;
            return window == null ? IntPtr.Zero : new WindowInteropHelper(window).Handle;
        }
    }
}
