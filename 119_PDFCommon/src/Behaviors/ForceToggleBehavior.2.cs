/*
 * Makes a ToggleButton show only the value held in the attached IsChecked property. Setting
 * IsChecked copies the value straight onto the button. Setting IsActive to true hooks the button's
 * Checked and Unchecked events, and each handler puts the button back to the attached value. A
 * user click can therefore not leave the button in a state the binding did not ask for. Setting
 * IsActive to false unhooks the handlers.
 */
using Fluent;
using System.Windows;

namespace PDFCommon.Behaviors
{
    public static class ForceToggleBehavior
    {
        /// <summary>
        /// No default value is given, so the default is false. The callback runs only when the
        /// value changes.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.RegisterAttached("IsChecked",
            typeof(bool),
            typeof(ForceToggleBehavior),
            new PropertyMetadata(OnCheckedChanged));

        public static bool GetIsChecked(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsCheckedProperty);
        }

        public static void SetIsChecked(DependencyObject obj, bool value)
        {
            obj.SetValue(IsCheckedProperty, value);
        }

        /// <summary>
        /// The default is false, so the handlers are hooked only after IsActive is set to true.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.RegisterAttached("IsActive",
            typeof(bool),
            typeof(ForceToggleBehavior),
            new PropertyMetadata(false, OnActiveChanged));

        public static bool GetIsActive(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsActiveProperty);
        }

        public static void SetIsActive(DependencyObject obj, bool value)
        {
            obj.SetValue(IsActiveProperty, value);
        }

        private static void OnCheckedChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            // On any element that is not a ToggleButton, the value is stored and nothing else
            // happens.
            if (o is ToggleButton tb)
            {
                bool check = (bool)args.NewValue;
                tb.IsChecked = check;
            }
        }

        private static void OnActiveChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            if (o is ToggleButton tb)
            {
                // The handlers are static methods, so the -= calls remove exactly the delegates
                // that the += calls added.
                if ((bool)args.NewValue)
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
        /// Example: the attached IsChecked is true and the user clicks the checked button.
        /// Unchecked fires, and this handler sets IsChecked back to true. That raises Checked,
        /// which sets true again; the value no longer changes, so the loop stops.
        /// </summary>
        private static void Tb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender is ToggleButton tb)
            {
                bool check = GetIsChecked(sender as DependencyObject);
                tb.IsChecked = check;
            }
        }

        private static void Tb_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is ToggleButton tb)
            {
                bool check = GetIsChecked(sender as DependencyObject);
                tb.IsChecked = check;
            }
        }

    }

}
