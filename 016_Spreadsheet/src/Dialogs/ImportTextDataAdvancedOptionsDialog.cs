/*
 * Dialog for advanced text-import options. OK simply sets DialogResult to true.
 */
using QuareFen.Wpf.Dialogs;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Dialogs
{
	public partial class ImportTextDataAdvancedOptionsDialog : DialogWindow2
	{
		public ImportTextDataAdvancedOptionsDialog()
		{
			InitializeComponent();
		}

		private void OkClicked(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		/// <summary>
		/// Keeps only the last typed character, so "ab" becomes "b". Selecting the text lets the
		/// next keystroke replace it.
		/// </summary>
		private void combo_TextChanged(object sender, TextChangedEventArgs e)
		{
			ComboBox c = sender as ComboBox;
			if (c.Text.Length > 1)
			{
				c.Text = c.Text.Substring(c.Text.Length - 1, 1);
			}
			(e.OriginalSource as TextBox).SelectAll();
		}
	}
}
