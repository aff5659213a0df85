/*
 * Reduces a selection-change event to its first newly added item, or null when nothing was added.
 */
namespace OfficeSuite.Organizer.Wpf.Converters
{
	using System.Linq;
	using Telerik.Windows.Controls;

	public class TreeViewRoutedPropertyEventArgsConverter : EventArgsConverterBase<SelectionChangeEventArgs>
	{
		protected override object Convert(SelectionChangeEventArgs value, object parameter)
		{
			if (value.AddedItems.Any())
			{
				return value.AddedItems.First();
			}

			return null;
		}
	}
}
