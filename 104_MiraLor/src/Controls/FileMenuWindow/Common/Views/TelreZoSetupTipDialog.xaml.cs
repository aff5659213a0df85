/*
 * Dialog view for TelreZoSetupTipViewModel: the write-only ViewModel property makes the given
 * model the DataContext for the XAML bindings and throws ArgumentNullException on null.
 */
using QuareFen.Presentation.CloudFiles;
using QuareFen.Presentation.Dialogs;

namespace MiraLor.Controls.FileMenuWindow.Common.Views;

public partial class TelreZoSetupTipDialog : TileWindow, IDialogView<TelreZoSetupTipViewModel>
{
    public TelreZoSetupTipDialog()
    {
        this.InitializeComponent();
    }

    public TelreZoSetupTipViewModel ViewModel
    {
        set
        {
            ArgumentNullException.ThrowIfNull(value, nameof(value));
            this.DataContext = value;
        }
    }
}
