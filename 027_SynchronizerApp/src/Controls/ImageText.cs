/*
 * Declares a WPF control whose only state is an image and a text, held as dependency properties so
 * a style or template can bind to and display them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SynchronizerApp.Controls
{
    public class ImageText : Control
    {
        /// <summary>
        /// Registered without metadata, so the value is null until set.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(ImageSource), typeof(ImageText));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ImageText));

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

    }
}
