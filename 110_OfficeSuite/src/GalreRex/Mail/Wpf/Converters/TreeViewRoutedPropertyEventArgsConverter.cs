/*
 * Reduces a Telerik SelectionChangeEventArgs to the first newly selected item, or null when
 * nothing was added, so the receiver gets one item instead of a collection.
 */
using System.Collections.ObjectModel;
using System.Linq;
using GalreRex.Mail.Wpf.ViewModels;
using Telerik.Windows.Controls;

namespace GalreRex.Mail.Wpf.Converters
{
    internal class TreeViewRoutedPropertyEventArgsConverter : EventArgsConverterBase<SelectionChangeEventArgs>
    {
        protected override object Convert(SelectionChangeEventArgs value, object parameter)
        {
            ReadOnlyCollection<object> newValue = value.AddedItems;

            if(newValue.Any())
            {
                return newValue.First();
            }

            return null;
        }
    }
}
