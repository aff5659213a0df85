using System.Windows;

namespace OfficeSuite.Organizer.Wpf.Behaviors
{
    /// <summary>
    /// Whether a window asks before it closes; the windows manager turns it off on the child windows
    /// that it closes with the main window, so that none of them holds the shutdown up with a prompt.
    /// </summary>
    public static class ConfirmWindowCloseBehavior
    {
        public static readonly DependencyProperty IsEnabled =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool),
                typeof(ConfirmWindowCloseBehavior), new UIPropertyMetadata(true));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabled);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabled, value);
        }
    }
}
