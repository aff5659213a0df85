using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace PDFEditorApp.Dialogs;

public partial class EditLinkDialog : DialogWindow, IDialogWindow
{
    /// <summary>
    /// Edit-link window: the link's target (a web page or a page of the document), its look and its commands come from the bound view model.
    /// </summary>
    public EditLinkDialog()
    {
        InitializeComponent();
    }
}
