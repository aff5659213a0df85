/*
 * Code-behind for the winback promo dialog window; construction only loads its XAML layout.
 */
using System.Windows;
using QuareFen.Framework.Wpf.DialogService;


namespace MiraLor.Controls.Dialogs.Winback
{
    public partial class WinbackPromoDialog : TileWindow, IDialogWindow
    {
        public WinbackPromoDialog()
        {
            InitializeComponent();
        }
    }
}
