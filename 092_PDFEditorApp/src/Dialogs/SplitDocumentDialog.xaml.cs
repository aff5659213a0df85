using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace PDFEditorApp.Dialogs;

public partial class SplitDocumentDialog : DialogWindow, IDialogWindow
{
    /// <summary>
    /// Split window: how to split (by a number of pages, by ranges or by the top-level bookmarks), its values and its command come from the bound view model.
    /// </summary>
    public SplitDocumentDialog()
    {
        InitializeComponent();
    }
}
