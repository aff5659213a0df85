/*
 * Attached property that, when set to true on a Window, gives the window the application's main
 * window as owner if it has none, then centers it on that owner or on the screen.
 */
using System.Windows;

namespace MiraLor.Utils.AttachedBehaviors
{
    public static class CenterWindowBehavior
    {
        public static readonly DependencyProperty IsCenteredProperty =
            DependencyProperty.RegisterAttached("IsCentered", typeof(bool), typeof(CenterWindowBehavior),
                new PropertyMetadata(false, OnIsCenteredChanged));

        public static bool GetIsCentered(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsCenteredProperty);
        }

        public static void SetIsCentered(DependencyObject obj, bool value)
        {
            obj.SetValue(IsCenteredProperty, value);
        }

        static void OnIsCenteredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Targets that are not Windows, and changes to false, do nothing; setting false later
            // does not clear an owner or reset the startup location.
            if (d is Window window && (bool)e.NewValue)
            {
                // The main window is borrowed as owner only when it exists, has loaded, and is not
                // this same window.
                if (window.Owner == null && Application.Current.MainWindow != null &&
                    Application.Current.MainWindow != window && Application.Current.MainWindow.IsLoaded)
                {
                    window.Owner = Application.Current.MainWindow;
                }

                CenterWindow(window);
            }
        }

        /// <summary>
        /// WindowStartupLocation is only honored when a window is first shown, so this must run
        /// before Show or ShowDialog.
        /// </summary>
        static void CenterWindow(Window window)
        {
            if (window.Owner != null)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }
    }
}
