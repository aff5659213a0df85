/*
 * Keeps an AccessText free of leading and trailing whitespace: enabling the attached TrimEnds flag
 * registers a Text value-changed listener through DependencyPropertyDescriptor, and disabling it
 * removes that listener. Text already present when the flag is turned on stays untrimmed until
 * Text next changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace QuareFen.Wpf.Controls.Behaviors
{
    public class TextTrimBehavior
    {
        #region TrimEnds

        public static readonly DependencyProperty TrimEndsProperty = DependencyProperty.RegisterAttached("TrimEnds",
            typeof(bool), typeof(TextTrimBehavior), new PropertyMetadata(false, OnTrimEndsChanged));

        public static bool GetTrimEnds(DependencyObject obj)
        {
            return (bool)obj.GetValue(TrimEndsProperty);
        }

        public static void SetTrimEnds(DependencyObject obj, bool value)
        {
            obj.SetValue(TrimEndsProperty, value);
        }

        private static void OnTrimEndsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AccessText text)
            {
                // False takes the removal path, which does nothing if no listener was added for
                // this AccessText.
                if (e.NewValue is bool newValue && newValue)
                {
                    DependencyPropertyDescriptor
                        .FromProperty(AccessText.TextProperty, typeof(AccessText))
                        .AddValueChanged(text, TextChangedHandler);
                }
                else
                {
                    DependencyPropertyDescriptor
                        .FromProperty(AccessText.TextProperty, typeof(AccessText))
                        .RemoveValueChanged(text, TextChangedHandler);
                }
            }
        }

        /// <summary>
        /// Writing the trimmed text raises this handler again, and the comparison then ends the
        /// loop: " Save " becomes "Save", and the second pass finds "Save" equal to itself and
        /// writes nothing.
        /// </summary>
        private static void TextChangedHandler(object sender, EventArgs args)
        {
            var accessText = (AccessText)sender;
            var originalText = accessText.Text;
            var trimmedText = originalText.Trim();

            if (trimmedText != originalText)
            {
                accessText.Text = trimmedText;
            }
        }

        #endregion
    }
}
