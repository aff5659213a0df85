/*
 * Save-as window that the QuareFen dialog service can host, and that hides itself whenever it
 * becomes disabled.
 */
using System.Windows;

namespace MiraLor.Controls.FileMenuWindow.SaveAs.Views;


public partial class SaveAsDialog : TileWindow, QuareFen.Framework.Wpf.DialogService.IDialogWindow
{
    public SaveAsDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    /// NewValue is the new IsEnabled value. When it is false, the window is hidden rather than
    /// closed, so WPF can show it again later.
    /// </summary>
    private void TileWindow_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (! (bool)e.NewValue)
        {
            Hide();
        }
    }
}
