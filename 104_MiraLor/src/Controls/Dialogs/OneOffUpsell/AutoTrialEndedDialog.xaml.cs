/*
 * Code-behind for the window shown after an automatic trial ends; its constructor only builds the
 * XAML content.
 */
using System.Windows;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs.OneOffUpsell;

public partial class AutoTrialEndedDialog : TileWindow, IDialogWindow
{
    public AutoTrialEndedDialog()
    {
        InitializeComponent();
    }
}
