using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace PDFEditorApp.Dialogs;

public partial class CropDialog : DialogWindow, IDialogWindow
{
    /// <summary>
    /// Crop window: the margins to cut from the chosen pages and its commands come from the bound view model.
    /// </summary>
    public CropDialog()
    {
        InitializeComponent();
    }
}
