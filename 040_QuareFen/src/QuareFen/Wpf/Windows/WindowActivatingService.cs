using System.Linq;
using System.Windows;

namespace QuareFen.Wpf.Windows
{
    /// <summary>
    /// Restores the application's active window (else its main window) when minimised and activates it; without a
    /// window nothing happens.
    /// </summary>
    public class WindowActivatingService : IWindowActivatingService
    {
        public void Activate()
        {
            Window window = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive)
                ?? Application.Current?.MainWindow;
            if (window == null)
            {
                return;
            }

            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }

            window.Activate();
        }
    }
}
