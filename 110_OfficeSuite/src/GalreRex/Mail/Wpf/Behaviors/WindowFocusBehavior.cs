/*
 * Brings a Window to the foreground and gives it keyboard focus once it has loaded, when IsEnabled
 * is set to true on it. Elements that are not Windows, and changes to false, are ignored.
 */
using System.Windows;

namespace GalreRex.Mail.Wpf.Behaviors
{
    public static class WindowFocusBehavior
    {
        public static readonly DependencyProperty IsEnabled =
            DependencyProperty.RegisterAttached("IsEnabled",
                                                typeof(bool),
                                                typeof(WindowFocusBehavior),
                                                new UIPropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsEnabled);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabled, value);
        }

        private static void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is FrameworkElement windowAttached)
            {
                if ((bool) e.NewValue == true)
                {
                    if (windowAttached is Window window)
                    {
                        // Hooked on each change to true. The handler removes itself, so its steps
                        // run on the next Loaded only.
                        window.Loaded += Window_Loaded;
                    }
                }
            }
        }

        private static void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var window = sender as Window;
            window.Loaded -= Window_Loaded;
            window.Activate();
            // Switching Topmost on and straight off raises the window above others without leaving
            // it pinned on top.
            window.Topmost = true;
            window.Topmost = false;
            // Focus sets logical focus; Keyboard.Focus then gives the window keyboard focus as
            // well.
            window.Focus();
            System.Windows.Input.Keyboard.Focus(window);
        }
    }
}
