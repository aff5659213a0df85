using Fluent;
using System.Windows;

namespace QuareFen.Wpf.Controls.Behaviors
{
    public class ColorPickerSplitButtonFocusBehavior
    {
        /// <summary>
        /// Identifies the ColorPickerSplitButtonFocusBehavior.CustomFocusIsEnabled avalon dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomFocusIsEnabledProperty = DependencyProperty.RegisterAttached(
            "CustomFocusIsEnabled",
            typeof(bool),
            typeof(ColorPickerSplitButtonFocusBehavior),
            new PropertyMetadata(
                false,
                OnCustomFocusIsEnabledChanged));

        /// <summary>
        /// Gets a value that indicates whether the behavior wherein the focus is set for the MSSplitButton
        /// is enabled. If this behaviour is enabled, in ColorPickerSplitButtonFocusBehavior the focus is no
        /// longer set in the Fluent MSSplitButton OnIsColorSelectionOpenChanged callback.
        /// </summary>
        /// <param name="obj">The DependencyObject.</param>
        /// <returns>true if the behavior is enabled; otherwise, false.</returns>
        public static bool GetCustomFocusIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(CustomFocusIsEnabledProperty);
        }

        /// <summary>
        /// Sets a value that indicates whether the behavior wherein the focus is set for the MSSplitButton
        /// is enabled. If this behaviour is enabled, in ColorPickerSplitButtonFocusBehavior the focus is no
        /// longer set in the Fluent MSSplitButton OnIsColorSelectionOpenChanged callback.
        /// </summary>
        /// <param name="obj">The DependencyObject.</param>
        /// <param name="value">true if the behavior is enabled; otherwise, false.</param>
        public static void SetCustomFocusIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(CustomFocusIsEnabledProperty, value);
        }

        /// <summary>
        /// Only MSSplitButton instances react; on other elements the attached value is stored but
        /// has no effect.
        /// </summary>
        private static void OnCustomFocusIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MSSplitButton splitButton)
            {
                if ((bool)e.NewValue)
                {
                    splitButton.Loaded += Split_Loaded;
                }
                else
                {
                    splitButton.Loaded -= Split_Loaded;
                }
            }
        }

        private static void Split_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is MSSplitButton splitButton)
            {
                // The handler unsubscribes at its first run, so the focus change is applied once
                // even if the button is loaded again.
                splitButton.Loaded -= Split_Loaded;

                var parent = splitButton.FindParent<System.Windows.Controls.ContextMenu>();

                // Outside a ContextMenu the split button is made non-focusable. Inside a context
                // menu it keeps its focusability for keyboard navigation.
                if (parent == null)
                {
                    splitButton.Focusable = false;
                }
            }
        }
    }
}
