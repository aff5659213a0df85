using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace PDFEditorApp.Dialogs;

public partial class WelcomeDialog : DialogWindow, IDialogWindow
{
    /// <summary>
    /// Welcome window: its commands come from the bound view model, which also says whether it may be closed.
    /// </summary>
    public WelcomeDialog()
    {
        InitializeComponent();
    }
}
