/*
 * Page setup dialog code-behind whose OK and preview handlers both close with a true result. The
 * preview handler also sets NeedToShowPreviewAfterClose for the caller to read once the dialog has
 * closed.
 */
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Dialogs;

namespace Spreadsheet.Dialogs
{
	/// <summary>
	/// Interaction logic for PageSetupPropertiesDialog.xaml
	/// </summary>
	public partial class PageSetupPropertiesDialog : DialogWindow2
	{
		public PageSetupPropertiesDialog()
		{
			InitializeComponent();
		}

		internal bool NeedToShowPreviewAfterClose { get; set; }

		private void OkClick(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private void previewButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
			this.NeedToShowPreviewAfterClose = true;
		}
	}
}
