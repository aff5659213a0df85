/*
 * Code-behind for a TileWindow dialog that also implements IDialogWindow. It only loads its XAML.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;

namespace SynchronizerApp.Upgrade.Views
{
    public partial class UnassociatedPurchaseDialog : TileWindow, IDialogWindow
    {
        public UnassociatedPurchaseDialog()
        {
            InitializeComponent();
        }
    }
}
