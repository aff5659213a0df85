/*
 * Code-behind for a dialog window built on DialogWindow2 that the dialog service can host.
 */
using System.Windows;

namespace MiraLor.Controls.FileMenuWindow.SaveAs.Views;


public partial class SaveToTelreZoDialog : QuareFen.Wpf.Dialogs.DialogWindow2, QuareFen.Framework.Wpf.DialogService.IDialogWindow
{
    public SaveToTelreZoDialog()
    {
        InitializeComponent();
    }
}
