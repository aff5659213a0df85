/*
 * Code-behind for the image-export dialog window; it only loads its XAML markup.
 */
using System.Windows.Markup;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace PDFEditorApp.NewFile.Dialogs;

public partial class ExportToImageDialog : DialogWindow, IDialogWindow
{
    public ExportToImageDialog()
    {
        InitializeComponent();
    }
}
