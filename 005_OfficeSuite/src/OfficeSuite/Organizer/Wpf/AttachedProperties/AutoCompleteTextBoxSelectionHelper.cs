/*
 * Registers an attached bool property named IsSelected and adds extension methods that set and
 * read it on RadAutoCompleteBoxItem instances. With no metadata given, an item whose flag was
 * never set reads back false.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.AttachedProperties
{
    public static class AutoCompleteTextBoxSelectionHelper
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.RegisterAttached("IsSelected", typeof(bool),
                typeof(AutoCompleteTextBoxSelectionHelper));

        public static void SetIsSelected(this RadAutoCompleteBoxItem radAutoCompleteBoxItem, bool value)
        {
            radAutoCompleteBoxItem.SetValue(IsSelectedProperty, value);
        }

        public static bool GetIsSelected(this RadAutoCompleteBoxItem radAutoCompleteBoxItem)
        {
            return (bool)radAutoCompleteBoxItem.GetValue(IsSelectedProperty);
        }
    }
}
