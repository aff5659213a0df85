/*
 * Pivot field grouping dialog that, on OK, pushes the group control's edits to its source with
 * UpdateSource before closing with a true result.
 */
using Spreadsheet.Controls;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Dialogs;

namespace Spreadsheet.Dialogs
{
	/// <summary>
	/// Interaction logic for PivotFieldGroupDialog.xaml
	/// </summary>
	public partial class PivotFieldGroupDialog : DialogWindow2
	{
		public PivotFieldGroupDialog()
		{
			InitializeComponent();
		}

		private void OkClicked(object sender, RoutedEventArgs e)
		{
			groupControl.UpdateSource();
			(this ?? this.Parent as Window)?.DialogResult = true;
		}
	}
}
