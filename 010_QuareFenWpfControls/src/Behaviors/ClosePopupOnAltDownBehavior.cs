/*
 * Attached ClosableProperty holds the name of a property on the element. While the name is
 * non-blank, any key pressed with either Alt key down uses reflection to set that named property
 * to false.
 */
using System.Windows;
using System.Windows.Input;

namespace QuareFen.Wpf.Controls.Behaviors
{
    public static class ClosePopupOnAltDownBehavior
    {
        public static readonly DependencyProperty ClosablePropertyProperty =
            DependencyProperty.RegisterAttached("ClosableProperty", typeof(string), typeof(ClosePopupOnAltDownBehavior), new PropertyMetadata(string.Empty, OnClosablePropertyChanged));

        public static string GetClosableProperty(DependencyObject obj)
        {
            return (string)obj.GetValue(ClosablePropertyProperty);
        }

        public static void SetClosableProperty(DependencyObject obj, string value)
        {
            obj.SetValue(ClosablePropertyProperty, value);
        }

        private static void OnClosablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Empty, null or whitespace names detach the key handler; any other name attaches it.
            if (string.IsNullOrWhiteSpace((string)e.NewValue))
            {
                ((UIElement)d).PreviewKeyDown -= AltKeyBehavior_PreviewKeyDown;
            }
            else
            {
                ((UIElement)d).PreviewKeyDown += AltKeyBehavior_PreviewKeyDown;
            }
        }

        private static void AltKeyBehavior_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // close the controlled popup
            if (Keyboard.IsKeyDown(Key.RightAlt) || Keyboard.IsKeyDown(Key.LeftAlt))
            {
                try
                {
                    // The property is looked up by name on the element's runtime type. If no such
                    // property exists or it cannot take false, the exception is swallowed and
                    // nothing changes.
                    sender
                        .GetType()
                        .GetProperty(GetClosableProperty((DependencyObject)sender))
                        .SetValue(sender, false);
                }
                catch
                {
                }
            }
        }
    }
}
