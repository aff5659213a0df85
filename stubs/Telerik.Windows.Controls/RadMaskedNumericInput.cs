// Stand-in for Telerik UI for WPF's masked numeric input (not served by any registry): the account setup views place it
// for a port number. A text box that takes digits only; Value is the number typed (null while it is empty).
namespace Telerik.Windows.Controls
{
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class RadMaskedNumericInput : RadWatermarkTextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double?), typeof(RadMaskedNumericInput),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        /// <summary>
        /// The number shown; setting it rewrites the text, typing sets it.
        /// </summary>
        public double? Value
        {
            get => (double?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            if (!e.Text.All(char.IsDigit))
            {
                e.Handled = true;
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            double? typed = Parse(Text);
            if (typed != Value)
            {
                Value = typed;
            }
        }

        private static double? Parse(string text)
        {
            return double.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out double value) ? value : (double?)null;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var input = (RadMaskedNumericInput)d;
            var value = (double?)e.NewValue;
            if (Parse(input.Text) != value)
            {
                input.Text = value?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
            }
        }
    }
}
