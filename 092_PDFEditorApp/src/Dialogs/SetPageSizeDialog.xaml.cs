using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace PDFEditorApp.Dialogs;

public partial class SetPageSizeDialog : DialogWindow, IDialogWindow
{
    /// <summary>
    /// Set-page-size window: the new size, offsets and content options and its commands come from the bound view model.
    /// </summary>
    public SetPageSizeDialog()
    {
        InitializeComponent();
    }
}
