using System.Windows.Input;
using MiraLor.Cloud;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using OfficeSuite.Settings;
using Prism.Commands;
using Prism.Mvvm;
using QuareFen.BrivoVia;

namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels
{
    /// <summary>
    /// Shown in place of a drive panel while no one is signed in: its command opens the sign-in
    /// dialog; the panel's owner shows the drive once the account service reports the sign-in.
    /// </summary>
    public class SignInViewModel : BindableBase
    {
        public SignInViewModel(
            IDialogsService dialogService,
            ISharedSettingsRepository sharedSettingsRepository,
            IBrivoViaService brivoViaService,
            ITelreZoLocations telreZoLocations)
        {
            SignInCommand = new DelegateCommand(() => dialogService.ShowLoginDialog(new LoginDialogParameters("SaveAs")));
        }

        public ICommand SignInCommand { get; }
    }
}
