/*
 * Attached properties that hold a Fluent ToggleButton's check state to a bound value. Setting
 * IsChecked pushes the new value onto the button. Setting IsActive to true hooks the button's
 * Checked and Unchecked events, so every user click is reverted to the attached IsChecked value.
 * Setting it back to false unhooks those events.
 */
using System;
using System.Windows;

using Fluent;

namespace PDFCommon.Behaviors
{
    public static class ForceToggleBehavior
    {
        public static bool GetIsChecked(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsCheckedProperty);
        }

        public static void SetIsChecked(DependencyObject obj, bool value)
        {
            obj.SetValue(IsCheckedProperty, value);
        }

        public static bool GetIsActive(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsActiveProperty);
        }

        public static void SetIsActive(DependencyObject obj, bool value)
        {
            obj.SetValue(IsActiveProperty, value);
        }

        /// <summary>
        /// Only ToggleButton targets react. On any other object the attached value is stored but
        /// has no effect.
        /// </summary>
        private static void OnCheckedChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            ToggleButton tb = o as ToggleButton;
            if (tb != null)
            {
                var val = ((bool)args.NewValue);
                tb.IsChecked = val;
            }
        }

        /// <summary>
        /// WPF calls this only when the value actually changes. The handlers are therefore added
        /// once on each false-to-true change and removed on the matching true-to-false change.
        /// </summary>
        private static void OnActiveChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            ToggleButton tb = o as ToggleButton;
            if (tb != null)
            {
                var val = ((bool)args.NewValue);
                if (val)
                {
                    tb.Checked += Tb_Checked;
                    tb.Unchecked += Tb_Unchecked;
                }
                else
                {
                    tb.Checked -= Tb_Checked;
                    tb.Unchecked -= Tb_Unchecked;
                }
            }
        }

        /// <summary>
        /// For example, if the attached value is true and a click unchecks the button, this sets it
        /// back to true. That raises Checked, whose handler writes true again without any change,
        /// so the loop stops.
        /// </summary>
        private static void Tb_Unchecked(object sender, RoutedEventArgs e)
        {
            ToggleButton tb = sender as ToggleButton;
            if (tb != null)
            {
                var val = GetIsChecked(sender as DependencyObject);
                tb.IsChecked = val;
            }
        }

        /// <summary>
        /// For example, if the attached value is false and a click checks the button, this sets it
        /// back to false. The resulting Unchecked handler then finds nothing left to change.
        /// </summary>
        private static void Tb_Checked(object sender, RoutedEventArgs e)
        {
            ToggleButton tb = sender as ToggleButton;
            if (tb != null)
            {
                var val = GetIsChecked(sender as DependencyObject);
                tb.IsChecked = val;
            }
        }

        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.RegisterAttached(
                "IsChecked",
                typeof(Boolean),
                typeof(ForceToggleBehavior),
                new PropertyMetadata(OnCheckedChanged));

        /// <summary>
        /// Defaults to false, so clicks are not overridden until IsActive is set.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
           DependencyProperty.RegisterAttached(
               "IsActive",
               typeof(Boolean),
               typeof(ForceToggleBehavior),
               new PropertyMetadata(false, OnActiveChanged));
    }
}
