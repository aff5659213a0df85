/*
 * Keeps a ListBox's selected item visible: while ScrollIntoViewSelectedItemEnabled is true, every
 * selection change scrolls the list to the new SelectedItem. The accessors take a ListBox, so in
 * XAML the property can be set only on list boxes. Setting it back to false removes the handler.
 */
using System.Windows;
using System.Windows.Controls;
namespace MiraLor.Utils.AttachedBehaviors
{
    [CreateModuleInterface]
    public  class ListBoxScrollBehavior
    {
        public static bool GetScrollIntoViewSelectedItemEnabled(System.Windows.Controls.ListBox obj)
        {
            return (bool)obj.GetValue(SelectOnScrollEnabledProperty);
        }

        public static void SetScrollIntoViewSelectedItemEnabled(System.Windows.Controls.ListBox obj, bool value)
        {
            obj.SetValue(SelectOnScrollEnabledProperty, value);
        }

        public static readonly DependencyProperty SelectOnScrollEnabledProperty =
          DependencyProperty.RegisterAttached("ScrollIntoViewSelectedItemEnabled", typeof(bool), typeof(ListBoxScrollBehavior),
              new PropertyMetadata(false, OnPropertyChanged));

        private static void OnPropertyChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
        {
            if (d is ListBox item)
            {
                if ((bool)e.NewValue == true)
                {
                    item.SelectionChanged += List_SelectionChanged;
                }
                else
                {
                    item.SelectionChanged -= List_SelectionChanged;
                }
            }
        }
        /// <summary>
        /// A cleared selection leaves SelectedItem null, so the scroll is skipped and the list
        /// keeps its current position.
        /// </summary>
        private static void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox item)
            {
                if (item.SelectedItem != null)
                {
                    item.ScrollIntoView(item.SelectedItem);
                }
            }
        }
    }
}
