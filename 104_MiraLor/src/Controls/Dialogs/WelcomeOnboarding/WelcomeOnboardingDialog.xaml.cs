/*
 * Code-behind for the welcome onboarding window, a TileWindow that implements IDialogWindow; the
 * constructor only loads its XAML layout.
 */
using System.Windows;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs.WelcomeOnboarding
{
    /// <summary>
    /// Interaction logic for WelcomeOnboardingDialog.xaml
    /// </summary>
    public partial class WelcomeOnboardingDialog : TileWindow, IDialogWindow
    {
        public WelcomeOnboardingDialog()
        {
            InitializeComponent();
        }
    }
}
