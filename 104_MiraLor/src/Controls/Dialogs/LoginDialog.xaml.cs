/*
 * Code-behind for a WizardDialogBase window whose constructor only loads its XAML-defined layout
 * through InitializeComponent.
 */
using System.Windows;
using QuareFen;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using QuareFen.BrivoVia;
using QuareFen.Wpf.Controls;
using QuareFen.Wpf.Windows;
using MiraLor.Controls.Dialogs.DialogStepTransitions;

namespace MiraLor.Controls.Dialogs;

public partial class LoginDialog : WizardDialogBase
{
    public LoginDialog()
    {
        InitializeComponent();
    }
}
