/*
 * A ContentControl that adds two bindable dependency properties, an image source and a message
 * string, which its template or style can show beside the regular content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SynchronizerApp.Controls
{
    /// <summary>
    /// Represents a generic status bar
    /// </summary>
    public class StatusBar : ContentControl
    {
        public static readonly DependencyProperty StatusImageProperty =
            DependencyProperty.Register("StatusImage", typeof(ImageSource), typeof(StatusBar));

        public static readonly DependencyProperty StatusMessageProperty =
            DependencyProperty.Register("StatusMessage", typeof(string), typeof(StatusBar));

        /// <summary>
        /// These CLR wrappers only call GetValue and SetValue, and WPF bindings and styles set the
        /// dependency property directly without going through them, so logic added here would not
        /// always run.
        /// </summary>
        public ImageSource StatusImage
        {
            get => (ImageSource)GetValue(StatusImageProperty);
            set => SetValue(StatusImageProperty, value);
        }

        public string StatusMessage
        {
            get => (string)GetValue(StatusMessageProperty);
            set => SetValue(StatusMessageProperty, value);
        }
    }
}
