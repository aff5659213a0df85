/*
 * Code-behind for a tile-styled dialog that implements IDialogWindow; its constructor only loads
 * the XAML layout.
 */
using System.Windows.Automation;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.FileMenuWindow.Common.Views
{
    public partial class SetupTelreZoTipOfTheDayDialog : TileWindow, IDialogWindow
    {
        public SetupTelreZoTipOfTheDayDialog()
        {
            InitializeComponent();
        }
    }
}
