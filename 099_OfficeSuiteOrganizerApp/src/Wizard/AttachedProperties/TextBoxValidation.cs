/*
 * Provides an attached IsPort flag that restricts a TextBox to digits. Setting the flag true hooks
 * typing, pasting, focus loss and unloading, and caps the box at five characters. Setting it false
 * removes those hooks and lifts the cap. Typed or pasted text that is not all digits is rejected.
 * Text that is blank or whitespace-only when the box loses focus is replaced with null.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.App.Wizard.AttachedProperties
{
    public static class TextBoxValidation
    {
        public static readonly DependencyProperty IsPortProperty = DependencyProperty.RegisterAttached(
            "IsPort",
            typeof(bool),
            typeof(TextBoxValidation),
            new UIPropertyMetadata(false, IsPortChanged));

        /// <summary>
        /// Matches one or more ASCII digits and nothing else. "8080" passes, while "80a", "-1", "
        /// 1" and "" all fail.
        /// </summary>
        private static readonly Regex Regex = new(@"^[0-9]{1,}$", RegexOptions.Compiled);

        public static bool GetIsPort(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsPortProperty);
        }

        public static void SetIsPort(DependencyObject obj, bool value)
        {
            obj.SetValue(IsPortProperty, value);
        }

        private static void PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks each typed chunk that is not all digits. Only the new input is checked, not
            // the text already in the box.
            e.Handled = !Regex.IsMatch(e.Text);
        }

        private static void LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox && string.IsNullOrWhiteSpace(textBox.Text))
            {
                // Whitespace left behind, such as "  ", is cleared to null so the box holds no
                // stray spaces.
                textBox.Text = null;
            }
        }

        private static void Paste(object sender, DataObjectPastingEventArgs e)
        {
            // Text is refused unless it is all digits: pasting "443" works, but " 443" does not.
            // Non-text data is refused outright by the else branch.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                var text = (string)e.DataObject.GetData(typeof(string));
                if (!Regex.IsMatch(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Detaches everything IsPortChanged attached once the box is unloaded, and attaches it
        /// again when the box loads while IsPort is still set.
        /// </summary>
        private static void Unloaded(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                RemoveHandlers(textBox);
                textBox.Loaded -= Loaded;
                textBox.Loaded += Loaded;
            }
        }

        private static void Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // Unsubscribes first so that this handler runs only once per reload.
                textBox.Loaded -= Loaded;
                if (GetIsPort(textBox))
                {
                    // Removing the handlers before adding them keeps each one attached once, even
                    // if IsPortChanged has already attached them.
                    RemoveHandlers(textBox);
                    textBox.Unloaded += Unloaded;
                    textBox.PreviewTextInput += PreviewTextInput;
                    textBox.LostFocus += LostFocus;
                    DataObject.AddPastingHandler(textBox, Paste);
                }
            }
        }

        private static void IsPortChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is TextBox textBox)
            {
                var isPort = (bool)e.NewValue;
                if (isPort)
                {
                    textBox.Unloaded += Unloaded;
                    textBox.PreviewTextInput += PreviewTextInput;
                    textBox.LostFocus += LostFocus;
                    DataObject.AddPastingHandler(textBox, Paste);
                    // Five characters fit the largest port number, 65535.
                    textBox.MaxLength = 5;
                }
                else
                {
                    RemoveHandlers(textBox);
                    // Zero is the TextBox default and means no length limit.
                    textBox.MaxLength = 0;
                }
            }
        }

        /// <summary>
        /// Removing a handler that is not attached does nothing, so this can be called in any state
        /// without error.
        /// </summary>
        private static void RemoveHandlers(TextBox textBox)
        {
            textBox.Unloaded -= Unloaded;
            textBox.PreviewTextInput -= PreviewTextInput;
            textBox.LostFocus -= LostFocus;
            DataObject.RemovePastingHandler(textBox, Paste);
        }
    }
}
