/*
 * Attached boolean property for a TextBox. When it is true, the box gets focus and all of its text
 * is selected each time it becomes visible, and at once if it is already visible. Setting it to
 * false detaches the visibility handler. The focus work is queued at ApplicationIdle priority so
 * that it runs after layout and other pending dispatcher work.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace PDFEditorApp.Controls
{
    public static class FocusOnVisibleBehavior
    {

        public static readonly DependencyProperty IsFocusOnVisibleProperty =
       DependencyProperty.RegisterAttached(
           "IsFocusOnVisible",
           typeof(bool),
           typeof(FocusOnVisibleBehavior),
           new UIPropertyMetadata(false, OnIsFocusOnVisiblePropertyChanged));

        public static bool GetIsFocusOnVisible(TextBox textBox) =>
            (bool)textBox.GetValue(IsFocusOnVisibleProperty);

        public static void SetIsFocusOnVisible(TextBox textBox, bool value) =>
            textBox.SetValue(IsFocusOnVisibleProperty, value);

        private static void OnIsFocusOnVisiblePropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Targets that are not a TextBox are ignored without error.
            if (d is not TextBox textBox) return;
            if (e.NewValue is not bool) return;

            if ((bool)e.NewValue)
            {
                textBox.IsVisibleChanged += TextBox_IsVisibleChanged;
                if (textBox.IsVisible)
                    FocusAndSelectTextBox(textBox);
            }
            else
            {
                textBox.IsVisibleChanged -= TextBox_IsVisibleChanged;
            }
        }

        private static void TextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if ((bool)e.NewValue)
                FocusAndSelectTextBox(textBox);
        }

        private static void FocusAndSelectTextBox(TextBox textBox) =>
            Dispatcher.CurrentDispatcher.InvokeAsync(() =>
            {
                textBox.Focus();
                textBox.SelectAll();
            }, DispatcherPriority.ApplicationIdle);
    }
}
