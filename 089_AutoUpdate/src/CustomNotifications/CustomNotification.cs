using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AutoUpdate.CustomNotifications
{
    /// <summary>
    /// A notification that the updater shows in its own pop-up at the bottom right of the screen. Its
    /// look comes from the style that the derived control takes from the application's resources.
    /// </summary>
    public class CustomNotification : Control
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(CustomNotification));
        public static readonly DependencyProperty CloseCommandProperty =
            DependencyProperty.Register(nameof(CloseCommand), typeof(ICommand), typeof(CustomNotification));

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public ICommand CloseCommand
        {
            get => (ICommand)GetValue(CloseCommandProperty);
            set => SetValue(CloseCommandProperty, value);
        }
    }
}
