/*
 * Registers an attached dependency property, MainLayoutType, that any element can carry, with
 * static Get and Set accessors in the form WPF uses to read and write attached properties from
 * XAML and code.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Utils;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Styles
{
    /// <summary>
    /// Attached property holding the MainLayoutType of an element
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public static class LayoutType
    {
        /// <summary>
        /// Elements on which the property was never set report MainLayoutType.Unknown through this
        /// metadata default.
        /// </summary>
        public static readonly DependencyProperty MainLayoutTypeProperty = DependencyProperty.RegisterAttached(
        "MainLayoutType",
        typeof(MainLayoutType),
        typeof(LayoutType),
        new FrameworkPropertyMetadata(MainLayoutType.Unknown));

        public static MainLayoutType GetMainLayoutType(DependencyObject obj)
        {
            // The unboxing cast holds because the property is registered with type MainLayoutType,
            // so WPF only stores values of that type.
            return (MainLayoutType)obj.GetValue(MainLayoutTypeProperty);
        }

        public static void SetMainLayoutType(DependencyObject obj, MainLayoutType value)
        {
            obj.SetValue(MainLayoutTypeProperty, value);
        }
    }
}
