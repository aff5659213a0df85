using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MiraLor
{
    /// <summary>
    /// The body of a message box: the icon named by IconKey ("error", "question", "warning",
    /// "information") beside the message text.
    /// </summary>
    public class MessageBoxControl : DockPanel
    {
        public static readonly DependencyProperty IconKeyProperty = DependencyProperty.Register(
            nameof(IconKey), typeof(string), typeof(MessageBoxControl), new PropertyMetadata(null, (d, e) => ((MessageBoxControl)d).icon.Source = LoadIcon((string)e.NewValue)));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(MessageBoxControl), new PropertyMetadata(null, (d, e) => ((MessageBoxControl)d).text.Text = (string)e.NewValue));

        private readonly Image icon = new Image { Width = 32, Height = 32, Margin = new Thickness(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Top };
        private readonly TextBlock text = new TextBlock { TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center, MaxWidth = 420 };

        public MessageBoxControl()
        {
            Children.Add(icon);
            Children.Add(text);
        }

        public string IconKey
        {
            get => (string)GetValue(IconKeyProperty);
            set => SetValue(IconKeyProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>The system's icon for the key; none for an unknown or empty key.</summary>
        public static ImageSource LoadIcon(string iconKey)
        {
            System.Drawing.Icon systemIcon = iconKey?.ToLowerInvariant() switch
            {
                "error" => System.Drawing.SystemIcons.Error,
                "question" => System.Drawing.SystemIcons.Question,
                "warning" => System.Drawing.SystemIcons.Warning,
                "information" => System.Drawing.SystemIcons.Information,
                _ => null
            };

            return systemIcon == null ? null : Imaging.CreateBitmapSourceFromHIcon(systemIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
