using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace PDFEditorApp.Dialogs;

public partial class LongTermFreeUserPromoDialog : DialogWindow, IDialogWindow
{
    /// <summary>
    /// Promo window for long-time free users: its discount texts and upgrade command come from the bound view model.
    /// </summary>
    public LongTermFreeUserPromoDialog()
    {
        InitializeComponent();
    }
}
