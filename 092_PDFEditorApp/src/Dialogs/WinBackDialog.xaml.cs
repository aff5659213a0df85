/*
 * Code-behind that only loads its XAML layout. The window gets its behavior from TileWindow and
 * implements IDialogWindow.
 */
using MiraLor;
using QuareFen.Framework.Wpf;
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.Dialogs
{
    /// <summary>
    /// Interaction logic for WinBackDialog.xaml
    /// </summary>
    public partial class WinBackDialog : TileWindow, IDialogWindow
    {
        public WinBackDialog()
        {
            this.InitializeComponent();
        }
    }
}
