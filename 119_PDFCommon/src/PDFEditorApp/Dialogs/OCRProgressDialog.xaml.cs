/*
 * Dialog window code-behind whose constructor only loads its XAML-defined layout.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.Dialogs
{
	public partial class OCRProgressDialog : IDialogWindow
	{
		public OCRProgressDialog()
		{
			InitializeComponent();
		}
	}
}
