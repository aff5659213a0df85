// Stand-in for Telerik UI for WPF's ribbon toggle button (Telerik.Windows.Controls): a toggle button with the text
// that the suite's XAML sets on it; only the members the suite calls.
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    public class RadRibbonToggleButton : ToggleButton
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(RadRibbonToggleButton), new PropertyMetadata(null, OnTextChanged));

        /// <summary>
        /// The button's caption: shown as its content while no other content is set.
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (RadRibbonToggleButton)d;
            if (button.Content == null || Equals(button.Content, e.OldValue))
            {
                button.Content = e.NewValue;
            }
        }
    }
}
