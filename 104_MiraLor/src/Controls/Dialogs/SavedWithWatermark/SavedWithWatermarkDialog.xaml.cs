/*
 * Code-behind for the watermark dialog window, which the dialog service can use through
 * IDialogWindow; its constructor only loads the XAML content.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs.SavedWithWatermark;

/// <summary>
/// Interaction logic for SavedWithWatermarkDialog.xaml
/// </summary>
public partial class SavedWithWatermarkDialog : TileWindow, IDialogWindow
{
    public SavedWithWatermarkDialog()
    {
        InitializeComponent();
    }
}
