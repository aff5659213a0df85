/*
 * Code-behind for the partner activation success window; its constructor only loads the XAML
 * content.
 */
using System.Windows;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs.PartnerActivateWithKeyDialog;

public partial class PartnerActivationSuccessDialog : TileWindow, IDialogWindow
{
    public PartnerActivationSuccessDialog()
    {
        InitializeComponent();
    }
}
