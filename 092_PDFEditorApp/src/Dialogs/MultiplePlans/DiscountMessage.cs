/*
 * Registers an attached string property named Text that any DependencyObject can carry. GetText
 * and SetText read and write it through the registered field.
 */
using System.Windows;

namespace PDFEditorApp.Dialogs.MultiplePlans
{
    public static class DiscountMessage
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.RegisterAttached("Text", typeof(string), typeof(DiscountMessage), new PropertyMetadata(default));

        public static string GetText(DependencyObject obj)
        {
            // Where no text was ever set, this returns null.
            return (string)obj.GetValue(TextProperty);
        }

        public static void SetText(DependencyObject obj, string value)
        {
            obj.SetValue(TextProperty, value);
        }
    }
}
