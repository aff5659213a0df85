/*
 * Window that hosts the multiple-plans dialog; it only loads its XAML, and the dialog service
 * drives it through IDialogWindow.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs.MultiplePlans
{
    /// <summary>
    /// Plans dialog
    /// </summary>
    /// <seealso cref="MiraLor.TileWindow" />
    /// <seealso cref="QuareFen.Framework.Wpf.DialogService.IDialogWindow" />
    public partial class MultiplePlansDialog : TileWindow, IDialogWindow
    {
        public MultiplePlansDialog()
        {
            InitializeComponent();
        }
    }
}
