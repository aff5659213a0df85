/*
 * Code-behind for a rate-us dialog window whose constructor only loads its XAML.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs.RateUs;

public partial class HappyFlowRateUsDialog : TileWindow, IDialogWindow
{
    public HappyFlowRateUsDialog()
    {
        InitializeComponent();
    }
}
