using System.Windows;

namespace QuareFen.Wpf.Behaviors
{
    /// <summary>
    /// Whether a window's default-button behavior is on. The import wizard's window turns it off and on again when a
    /// page loads; nothing in the suite turns it on, so no button search is written here.
    /// </summary>
    public static class DefaultButtonBehavior
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
            "IsEnabled", typeof(bool), typeof(DefaultButtonBehavior), new PropertyMetadata(false));

        public static bool GetIsEnabled(DependencyObject obj) => (bool)obj.GetValue(IsEnabledProperty);

        public static void SetIsEnabled(DependencyObject obj, bool value) => obj.SetValue(IsEnabledProperty, value);
    }
}
