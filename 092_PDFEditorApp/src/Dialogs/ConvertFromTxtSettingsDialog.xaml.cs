using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace PDFEditorApp.Dialogs;

public partial class ConvertFromTxtSettingsDialog : DialogWindow, IDialogWindow
{
    /// <summary>
    /// The text-to-PDF settings window: encoding, font and size, bound to its view model.
    /// </summary>
    public ConvertFromTxtSettingsDialog()
    {
        InitializeComponent();
    }
}
