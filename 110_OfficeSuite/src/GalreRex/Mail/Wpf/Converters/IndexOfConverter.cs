/*
 * Multi-binding converter that gives an item's position inside an ItemsControl, expecting the
 * control in values[0] and the item in values[1].
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Linq;

namespace GalreRex.Mail.Wpf.Converters
{
    public class IndexOfConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var items = values[0] as ItemsControl;
            var item = values[1];

            if (items == null)
            {
                return Binding.DoNothing;
            }
            // Only items with a generated container get an index; with virtualization, an item out
            // of view has none and the binding keeps its old value.
            var container = items.ItemContainerGenerator.ContainerFromItem(item);
            if (container == null)
            {
                return Binding.DoNothing;
            }
            return items.ItemContainerGenerator.IndexFromContainer(container);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One DoNothing per target, so nothing is written back.
            return targetTypes.Select(t => Binding.DoNothing).ToArray();
        }
    }
}
