/*
 * Selects all the text in a NumericUpDownCrtl's inner TextBoxCtrl when the attached
 * ShouldSelectText changes to true.
 */
using System.Windows;
using MiraLor;

namespace MiraLor.Utils.AttachedBehaviors
{
    [CreateModuleInterface]
    public static class NumericUpDownCrtlBehaviors
    {
        public static bool GetShouldSelectText(DependencyObject obj) =>
         (bool)obj.GetValue(ShouldSelectTextProperty);

        public static void SetShouldSelectText(DependencyObject obj, bool value) =>
            obj.SetValue(ShouldSelectTextProperty, value);

        public static readonly DependencyProperty ShouldSelectTextProperty =
            DependencyProperty.RegisterAttached("ShouldSelectText", typeof(bool),
                typeof(NumericUpDownCrtlBehaviors), new PropertyMetadata(false, OnShouldSelectTextChanged));

        /// <summary>
        /// Acts only on a change to true, and a change to false does nothing. WPF skips the
        /// callback when the value is unchanged, so a bound value must go to false and then back to
        /// true to select the text again.
        /// </summary>
        private static void OnShouldSelectTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool shouldSelectText && shouldSelectText && 
                d is NumericUpDownCrtl editor)
            {
                editor.TextBoxCtrl.SelectAll();
            }
        }
    }
}
