using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace PDFEditorApp.Dialogs;

public partial class DocumentExportedDialog : DialogWindow, IDialogWindow
{
    /// <summary>
    /// The exported (or split) document's message with its one or two actions, bound to DocumentExportedDialogViewModel
    /// (the suite's MiraLor one takes its file and actions in its constructor).
    /// </summary>
    public DocumentExportedDialog()
    {
        InitializeComponent();
    }
}
