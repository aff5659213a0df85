/*
 * Attached properties that let any element, such as a column header, carry a sort type and a sort
 * direction, which bindings or behaviors can then read back through the static getters.
 */
using OfficeSuite.Organizer.Wpf.Enums;
using System.Windows;
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Wpf.Behaviors
{
    public static class SortOptions
    {
        /// <summary>
        /// The metadata gives no default, so an element without a value reports the default value
        /// of the enum type.
        /// </summary>
        public static readonly DependencyProperty SortTypeProperty =
            DependencyProperty.RegisterAttached("SortType", typeof(SortType), typeof(SortOptions), new PropertyMetadata());

        public static SortType GetSortType(DependencyObject obj)
        {
            return (SortType)obj.GetValue(SortTypeProperty);
        }

        public static void SetSortType(DependencyObject obj, SortType value)
        {
            obj.SetValue(SortTypeProperty, value);
        }

        public static readonly DependencyProperty SortDirectionProperty =
            DependencyProperty.RegisterAttached("SortDirection", typeof(SortDirection), typeof(SortOptions), new PropertyMetadata());

        public static SortDirection GetSortDirection(DependencyObject obj)
        {
            return (SortDirection)obj.GetValue(SortDirectionProperty);
        }

        public static void SetSortDirection(DependencyObject obj, SortDirection value)
        {
            obj.SetValue(SortDirectionProperty, value);
        }
    }
}
