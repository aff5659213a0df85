/*
 * Multi-binding converter that reports the position of an item's generated container inside an
 * ItemsControl, with values[0] as the control and values[1] as the item. It returns
 * DependencyProperty.UnsetValue when fewer than two values arrive, when the first is not an
 * ItemsControl, or when no container exists for the item yet, as under virtualization.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace OfficeSuite.Organizer.Wpf.Converters
{
    public class IndexOfConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object returnValue = null;
            if (values != null && values.Length > 1)
            {
                var itemsControl = values [0] as ItemsControl;
                var targetElement = values [1];

                if (itemsControl != null)
                {
                    var itemContainer= itemsControl.ItemContainerGenerator.ContainerFromItem(targetElement);

                    if (itemContainer != null)
                    {
                        returnValue = itemsControl.ItemContainerGenerator.IndexFromContainer(itemContainer);
                    }
                }
            }
            return returnValue ?? DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack (object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One DoNothing per target type keeps every binding source unchanged.
            return targetTypes.Select(t => Binding.DoNothing).ToArray();
        }
    }
}
