/*
 * Attached behavior that, when IsEnabled is set to true on an element, copies the hosting window's
 * "WindowCommands" resource into the element's WindowCommands attached property. If the element is
 * not in a window yet, the lookup waits for the element's Loaded event. Each closed type T
 * registers its own pair of properties.
 */
using System.Windows;

namespace GalreRex.Mail.Wpf.Behaviors
{
    public class WindowCommandsBehavior<T> where T : class
    {
        /// <summary>
        /// This property is registered with T as its owner type, unlike WindowCommands, which is
        /// owned by this generic class.
        /// </summary>
        public static readonly DependencyProperty IsEnabled =
            DependencyProperty.RegisterAttached(
                "IsEnabled",
                typeof (bool),
                typeof (T),
                new UIPropertyMetadata(false, OnIsEnabledChanged));
        
        public static readonly DependencyProperty WindowCommands =
            DependencyProperty.RegisterAttached(
                "WindowCommands",
                typeof(T), 
                typeof(WindowCommandsBehavior<T>),
                new UIPropertyMetadata(null, OnWindowCommandsChanged));

        public static T GetWindowCommands(DependencyObject obj)
        {
            return (T)obj.GetValue(WindowCommands);
        }
        
        /// <summary>
        /// Reads the window resource directly instead of the attached property. A missing key or a
        /// resource of another type gives null.
        /// </summary>
        public static T GetCommands(Window window)
        {
            return (window.Resources["WindowCommands"] as T);
        }
        
        public static void SetWindowCommands(DependencyObject obj, T value)
        {
            obj.SetValue(WindowCommands, value);
        }

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabled);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabled, value);
        }

        private static void OnWindowCommandsChanged

          (object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private static void OnIsEnabledChanged

          (object sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            
            // Only a change to true does anything; setting it back to false leaves any stored
            // commands in place.
            if (element != null && (bool)e.NewValue == true)
            {
                Window window = Window.GetWindow(element);
                if (window != null)
                {
                    T commands = window.Resources["WindowCommands"] as T;
                    SetWindowCommands(element, commands);
                }
                else
                {
                    // This handler is never removed, so the lookup runs again on every Loaded
                    // event.
                    element.Loaded += delegate(object o, RoutedEventArgs args)
                    {
                        Window wnd = Window.GetWindow(o as FrameworkElement);
                        if (wnd != null)
                        {
                            T commands = wnd.Resources["WindowCommands"] as T;
                            SetWindowCommands(o as FrameworkElement, commands);
                        }
                    };
                }
            }
        }
    }
}
