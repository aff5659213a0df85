using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace QuareFen.Wpf.Utils
{
    public static class UIHelper
    {
        /// <summary>The dots per inch of the main window's screen (of the system's, before a main window shows), 96 at 100%.</summary>
        public static int GetCurrentDPI()
        {
            Window mainWindow = Application.Current?.MainWindow;
            if (mainWindow != null && PresentationSource.FromVisual(mainWindow) != null)
            {
                return (int)Math.Round(VisualTreeHelper.GetDpi(mainWindow).PixelsPerInchX);
            }

            using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                return (int)Math.Round(graphics.DpiX);
            }
        }

        /// <summary>The screen's scale, 1.0 at 96 dots per inch.</summary>
        public static double GetCurrentDPIScaleFactor()
        {
            return GetCurrentDPI() / 96.0;
        }

        /// <summary>The screen's dots per inch, or (asScale) its pixels per device-independent pixel, 1.0 at 96.</summary>
        public static double GetDPI(bool asScale)
        {
            return asScale ? GetCurrentDPIScaleFactor() : GetCurrentDPI();
        }

        /// <summary>Binds the command on the element to the delegates (a null answer of canExecute disables it); the routed events stop there.</summary>
        public static void AddHandledCommandBinding(this UIElement element, ICommand command, Action<object> execute, Func<bool?> canExecute)
        {
            element.CommandBindings.Add(new CommandBinding(
                command,
                (sender, e) =>
                {
                    execute(e.Parameter);
                    e.Handled = true;
                },
                (sender, e) =>
                {
                    e.CanExecute = canExecute() == true;
                    e.Handled = true;
                }));
        }
    }
}
