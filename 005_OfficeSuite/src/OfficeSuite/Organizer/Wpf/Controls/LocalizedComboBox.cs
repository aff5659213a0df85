/*
 * Combo box that, once loaded, replaces its non-editable template and item container style with
 * resources looked up by key.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Controls
{
	public class LocalizedComboBox : RadComboBox
	{
		public LocalizedComboBox()
		{
			Loaded += OnLoaded;
		}
	
		/// <summary>
		/// Runs on Loaded so the lookup can reach resources through the element tree; a missing key
		/// makes FindResource throw, and a wrong type leaves null.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			NonEditableTemplate = FindResource("LocalizedNonEditableComboBox") as ControlTemplate;
			ItemContainerStyle = FindResource("LocalizedDropdownItemStyle") as Style;
		}
	}
}
