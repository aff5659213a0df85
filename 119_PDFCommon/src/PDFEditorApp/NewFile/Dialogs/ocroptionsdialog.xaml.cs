/*
 * Dialog window code-behind whose constructor only loads its XAML-defined layout.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.NewFile.Dialogs
{
	public partial class OCROptionsDialog : IDialogWindow
	{
		public OCROptionsDialog()
		{
			InitializeComponent();
		}
	}
}
