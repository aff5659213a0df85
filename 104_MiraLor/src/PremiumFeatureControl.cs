using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace MiraLor
{
    /// <summary>
    /// The body of the premium-feature dialogs: the feature's picture, its name as the title and the
    /// message that tells the free user what the upgrade brings.
    /// </summary>
    public class PremiumFeatureControl : UserControl
    {
        public static readonly DependencyProperty FeatureProperty =
            DependencyProperty.Register(nameof(Feature), typeof(string), typeof(PremiumFeatureControl));

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register(nameof(Message), typeof(string), typeof(PremiumFeatureControl));

        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register(nameof(ImageSource), typeof(ImageSource), typeof(PremiumFeatureControl));

        public PremiumFeatureControl()
        {
            var image = new Image { Stretch = Stretch.None, Margin = new Thickness(0, 0, 0, 12) };
            image.SetBinding(Image.SourceProperty, new Binding(nameof(ImageSource)) { Source = this });

            var title = new TextBlock { FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) };
            title.SetBinding(TextBlock.TextProperty, new Binding(nameof(Feature)) { Source = this });

            var message = new TextBlock { TextWrapping = TextWrapping.Wrap };
            message.SetBinding(TextBlock.TextProperty, new Binding(nameof(Message)) { Source = this });

            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(image);
            panel.Children.Add(title);
            panel.Children.Add(message);
            Content = panel;
        }

        public string Feature
        {
            get => (string)GetValue(FeatureProperty);
            set => SetValue(FeatureProperty, value);
        }

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }
    }
}
