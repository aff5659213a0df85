/*
 * Code-behind for a modal dialog whose only logic is to close with a true dialog result when its
 * OK handler fires.
 */
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Dialogs;

namespace Spreadsheet.Dialogs
{
	/// <summary>
	/// Interaction logic for MoreSortColorsDialog.xaml
	/// </summary>
	public partial class MoreSortColorsDialog : DialogWindow2
	{

		public MoreSortColorsDialog()
		{
			this.InitializeComponent();
		}

		private void OkClicked(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

	}
}
