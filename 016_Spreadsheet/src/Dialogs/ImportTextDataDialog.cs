/*
 * Text-import start dialog with two load buttons. Both close with DialogResult true, and
 * ImportWithOptions records which button was used.
 */
using MiraLor.Controls.Dialogs;
using QuareFen.Wpf.Dialogs;
using System.Windows;

namespace Spreadsheet.Dialogs
{
	public partial class ImportTextDataDialog : PreviewContentDialog
	{
		public ImportTextDataDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Read after the dialog closes: false means a plain load, true means load with options.
		/// </summary>
		public bool ImportWithOptions
		{
			get; private set;
		}

		private void cancelButton_Click(object sender, RoutedEventArgs e)
		{
		}

		private void LoadButton_Click(object sender, RoutedEventArgs e)
		{
			ImportWithOptions = false;
			this.DialogResult = true;
		}

		private void LoadButtonIn_Click(object sender, RoutedEventArgs e)
		{
			ImportWithOptions = true;
			this.DialogResult = true;
		}
	}
}
