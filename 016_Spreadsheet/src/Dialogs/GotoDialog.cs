/*
 * Lets the user jump to a cell address typed into a dialog that binds to itself. CellAddress
 * raises PropertyChanged only when the value actually changes. On OK, ExcelLib.Goto is given the
 * address: success sets DialogResult, which closes the dialog. Failure shows an invalid-reference
 * error, owned by the parent window or else the main window, and keeps the dialog open.
 */
using ExcelLibInterop;
using QuareFen.Wpf.Dialogs;
using System.ComponentModel;
using System.Windows;

namespace Spreadsheet.Dialogs
{
	/// <summary>
	/// Interaction logic for GotoDialog.xaml
	/// </summary>
	public partial class GotoDialog : DialogWindow2, INotifyPropertyChanged
	{
		private string cellAddress = string.Empty;

		public string CellAddress
		{
			get { return cellAddress; }
			set
			{
				if (value != cellAddress)
				{
					cellAddress = value;
					OnPropertyChanged("CellAddress");
				}
			}
		}

		protected void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public GotoDialog()
		{
			InitializeComponent();

			// Bindings in the markup resolve against this window, which is why CellAddress raises
			// change notifications.
			this.DataContext = this;
		}

		private void OkClicked(object sender, RoutedEventArgs e)
		{
			ExcelRange range = new ExcelRange();

			var parentWindow = this.FindParent<Window>();

			if (ExcelLib.Goto(this.CellAddress))
			{
				this.DialogResult = true;
			}
			else
			{
				MiraLor.GaldeTix.Show(
					parentWindow ?? Application.Current.MainWindow,
					OfficeSuite.Localization.Resources.OfficeStrings.InvalidReference,
					QuareFen.Localization.Resources.InternationalStrings.SheetsApplicationName,
					MiraLor.GaldeTixButton.OK,
					MiraLor.GaldeTixImage.Error);
			}
		}
	}
}
