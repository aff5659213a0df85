/*
 * Content control that carries an image moniker, a message and an image margin as WPF dependency
 * properties, so styles, templates and bindings can set and read them; the CLR properties only
 * forward to GetValue and SetValue.
 */
using System.Diagnostics.CodeAnalysis;

using System.Windows;
using System.Windows.Controls;

namespace MiraLor
{
    public class Banderol : ContentControl
    {
        public string ImageMoniker
        {
            get { return (string)GetValue(ImageMonikerProperty); }
            set { SetValue(ImageMonikerProperty, value); }
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public Thickness ImageMargin
        {
            get { return (Thickness)GetValue(ImageMarginProperty); }
            set { SetValue(ImageMarginProperty, value); }
        }

        public static readonly DependencyProperty ImageMonikerProperty =
            DependencyProperty.Register("ImageMoniker", typeof(string), typeof(Banderol));

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(Banderol));

        /// <summary>
        /// Only the margin gets explicit metadata, a zero thickness on every side; ImageMoniker and
        /// Message have none and so start as null.
        /// </summary>
        public static readonly DependencyProperty ImageMarginProperty =
            DependencyProperty.Register("ImageMargin", typeof(Thickness), typeof(Banderol), new PropertyMetadata(new Thickness(0, 0, 0, 0)));

    }
}
