/*
 * Keeps the Microsoft Store banderol list in step with the application mode. Callers append trial
 * banderol view models. When the mode changes to premium, the base handles the change first, and
 * then the trial and view-mode banderols are removed.
 */
using QuareFen.BrivoVia;
using MiraLor.Banderols.UI;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using MiraLor.AppMode;
using MiraLor.Account;
using System.Windows.Threading;

namespace MiraLor.WindowsStore.Banderols
{
    public class MicrosoftStoreBanderolsViewModel : BanderolsViewModelBase
    {
        public MicrosoftStoreBanderolsViewModel(Dispatcher dispatcher, ApplicationMode applicationMode,
             IManageAccount manageAccount, IBrivoViaService brivoViaService,
             ISharedSettingsRepository sharedSettingsRepository)
             : base(dispatcher, applicationMode, manageAccount, brivoViaService, sharedSettingsRepository)
        {
            this.applicationMode.ModeChanged += ApplicationMode_ModeChanged;
        }

        public void AddBanderol(UwpTrialBanderol.MicrosoftStoreTrialBanderolViewModel trialBanderolVM) => Banderols.Add(trialBanderolVM);

        private void ApplicationMode_ModeChanged(object sender, ApplicationModeChangedEventArgs args)
        {
            HandleApplictionModeChanged(args);

            // Only a switch into a premium mode removes banderols; a change to a non-premium mode
            // leaves the list as the base handler left it.
            if (args.NewMode.IsPremium)
            {
                RemoveBanderolCore<UwpTrialBanderol.MicrosoftStoreTrialBanderolViewModel>();
                RemoveBanderolCore<MiraLor.Banderols.UI.ViewModeBanderol.ViewModeBanderolViewModel>();
            }
        }
    }
}
