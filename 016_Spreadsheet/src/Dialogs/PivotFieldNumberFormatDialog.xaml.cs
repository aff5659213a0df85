/*
 * Dialog that wraps a modally initialised NumberFormatDialog to edit a pivot field's format. The
 * editor works on a clone, so Data keeps the passed-in format unless OK is pressed with a
 * modified, accepted format.
 */
using ExcelLibInterop;
using QuareFen.Wpf.Controls;
using QuareFen.Wpf.Dialogs;
using System.Windows;

namespace Spreadsheet.Dialogs
{
	/// <summary>
	/// Interaction logic for PivotFieldNumberFormatDialog.xaml
	/// </summary>
	public partial class PivotFieldNumberFormatDialog : DialogWindow2
	{
		NumberFormat data;

		public PivotFieldNumberFormatDialog(NumberFormat nf)
		{
			InitializeComponent();
			data = nf;
			NumberFormatDialog.InitModal();
			if (data != null)
			{
				NumberFormatDialog.NumberFormat = data.Clone();
			}
		}

		public NumberFormat Data { get { return data; } }

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			if (!NumberFormatDialog.ConfirmFormatAccepted())
			{
				// An unaccepted custom code keeps the dialog open.
				e.Handled = true;
				return;
			}
			if (NumberFormatDialog.IsModified)
			{
				data = this.NumberFormatDialog.NumberFormat;
			}
			DialogResult = true;
		}

		private void cancelButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}
	}
}
