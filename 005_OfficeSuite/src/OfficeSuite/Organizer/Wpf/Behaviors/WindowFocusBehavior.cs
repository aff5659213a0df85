/*
 * Attached property that, when set to true on a Window, brings that window to the front and gives
 * it keyboard focus once it has loaded. Other elements, and a value of false, subscribe nothing.
 */
using System.Windows;


namespace OfficeSuite.Organizer.Wpf.Behaviors
{
    public static class WindowFocusBehavior
    {
        public static readonly DependencyProperty IsEnabled =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool),
                typeof(WindowFocusBehavior), new UIPropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabled);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabled, value);
        }

        static void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var element = sender as FrameworkElement;
            if ((element != null) && ((bool)e.NewValue))
            {
                if (sender is Window window)
                {
                    window.Loaded += Window_Loaded;
                }
            }
        }

        private static void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var window = sender as Window;
            (sender as Window).Loaded -= Window_Loaded;
            window.Activate();
            // Setting Topmost on and then off raises the window above others without leaving it
            // permanently on top.
            window.Topmost = true;
            window.Topmost = false;
            window.Focus();
            System.Windows.Input.Keyboard.Focus(window);

        }
    }
}
