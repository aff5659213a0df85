using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace QuareFen.Wpf.Controls
{
    /// <summary>
    /// Edits a colour as its hex code in the text box PART_HEXColorNameTextBox; the typed code reaches SelectedColor when
    /// its binding is updated.
    /// </summary>
    public class ColorEditor : ContentControl
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            nameof(SelectedColor), typeof(Color?), typeof(ColorEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public ColorEditor()
        {
            var hexBox = new TextBox { Name = "PART_HEXColorNameTextBox" };
            hexBox.SetBinding(TextBox.TextProperty, new Binding(nameof(SelectedColor))
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.Explicit,
                Converter = new HexConverter(),
            });
            Content = hexBox;
        }

        public Color? SelectedColor
        {
            get => (Color?)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        private class HexConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
                value is Color color ? $"#{color.R:X2}{color.G:X2}{color.B:X2}" : string.Empty;

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var text = (value as string)?.Trim().TrimStart('#');
                return text?.Length == 6 && int.TryParse(text, NumberStyles.HexNumber, culture, out int rgb)
                    ? Color.FromRgb((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb)
                    : DependencyProperty.UnsetValue;
            }
        }
    }
}
