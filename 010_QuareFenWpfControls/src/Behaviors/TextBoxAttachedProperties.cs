/*
 * Lets a TextBox select all of its text on a triple left click: turning the attached flag on
 * subscribes a preview handler, and turning it off unsubscribes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuareFen.Wpf.Controls.Behaviors
{
    public static class TextBoxAttachedProperties
    {
        public static readonly DependencyProperty SelectAllOnTripleMouseClickProperty =
            DependencyProperty.RegisterAttached(
                "SelectAllOnTripleMouseClick",
                typeof(bool),
                typeof(TextBoxAttachedProperties),
                new PropertyMetadata(false, OnSelectAllOnTripleMouseClickChanged));
              
        public static void SetSelectAllOnTripleMouseClick(DependencyObject element, bool value)
        {
            element.SetValue(SelectAllOnTripleMouseClickProperty, value);
        }

        public static bool GetSelectAllOnTripleMouseClick(DependencyObject element)
        {
            return (bool)element.GetValue(SelectAllOnTripleMouseClickProperty);
        }

        /// <summary>
        /// WPF calls this only when the value actually changes, so setting true twice does not
        /// subscribe twice; on objects that are not TextBoxes the flag is stored but has no effect.
        /// </summary>
        private static void OnSelectAllOnTripleMouseClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextBox textBox)
            {
                if ((bool)e.NewValue)
                {
                    textBox.PreviewMouseLeftButtonDown += TextBox_PreviewMouseLeftButtonDown;
                }
                else
                {
                    textBox.PreviewMouseLeftButtonDown -= TextBox_PreviewMouseLeftButtonDown;
                }
            }
        }

        private static void TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // ClickCount counts rapid presses in a row, so the first and second press go through
            // normal handling and only the third selects everything.
            if (e.ClickCount == 3) // Triple click
            {
                // Marking the preview event handled stops this press from routing on to handlers
                // that skip handled events.
                e.Handled = true;
                ((TextBox)sender).SelectAll();
            }
        }
    }
}
