using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace PDFEditorApp.Dialogs;

public partial class DefaultAppDialog : DialogWindow, IDialogWindow
{
    /// <summary>
    /// The default-PDF-app prompt, bound to DefaultAppDialogViewModel (the suite's MiraLor one is driven from its code-behind).
    /// </summary>
    public DefaultAppDialog()
    {
        InitializeComponent();
    }
}
