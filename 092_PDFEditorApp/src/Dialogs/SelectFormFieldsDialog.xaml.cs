using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace PDFEditorApp.Dialogs;

public partial class SelectFormFieldsDialog : DialogWindow, IDialogWindow
{
    /// <summary>
    /// The form-field picker: a checkable list of the document's fields, bound to its view model.
    /// </summary>
    public SelectFormFieldsDialog()
    {
        InitializeComponent();
    }
}
