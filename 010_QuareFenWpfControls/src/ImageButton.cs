/*
 * Button that holds three string values, Image, ActiveImage and RightImage, as dependency
 * properties so a style or template can bind to them. None has a default value or change callback,
 * and nothing in the class reads them, so any visual effect depends entirely on the style applied.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuareFen.Wpf.Controls
{
    public class ImageButton : Button
    {
        /// <summary>
        /// Registered with a string literal, which must match the CLR property name for XAML and
        /// bindings to resolve it.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(string), typeof(ImageButton));

        public static readonly DependencyProperty ActiveImageProperty =
            DependencyProperty.Register("ActiveImage", typeof(string), typeof(ImageButton));

        public static readonly DependencyProperty RightImageProperty =
            DependencyProperty.Register("RightImage", typeof(string), typeof(ImageButton));

        public ImageButton()
            : base()
        {

        }

        public string Image
        {
            get { return (string)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public string ActiveImage
        {
            get { return (string)GetValue(ActiveImageProperty); }
            set { SetValue(ActiveImageProperty, value); }
        }

        public string RightImage
        {
            get { return (string)GetValue(RightImageProperty); }
            set { SetValue(RightImageProperty, value); }
        }
    }
}
