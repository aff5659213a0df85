/*
 * Code-behind for the partner trial end window; it only loads its XAML-defined layout.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs.PartnerMonetization
{
    public partial class PartnerTrialEndDialog : TileWindow, IDialogWindow
    {
        public PartnerTrialEndDialog()
        {
            InitializeComponent();
        }
    }
}
