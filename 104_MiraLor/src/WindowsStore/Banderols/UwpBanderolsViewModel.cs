/*
 * Keeps the Store build's banner list in step with the application mode. Trial banners are added
 * from outside. When the mode turns premium, the shared base handling runs first, and then trial
 * and view-mode banners are taken out.
 */
using MiraLor.WindowsStore.Banderols.UwpTrialBanderol;
using System.Windows.Threading;
using MiraLor.AppMode;
using MiraLor.Banderols.UI;
using MiraLor.Banderols.UI.ViewModeBanderol;
using MiraLor.Account;
using QuareFen.BrivoVia;
using OfficeSuite.Settings;

#pragma warning disable CA1508

namespace MiraLor.WindowsStore.Banderols
{
    public class UwpBanderolsViewModel : BanderolsViewModelBase
    {
        public UwpBanderolsViewModel(Dispatcher dispatcher,
                                     ApplicationMode applicationMode, 
                                     IManageAccount manageAccount, 
                                     IBrivoViaService brivoViaService, 
                                     ISharedSettingsRepository sharedSettingsRepository)
            : base(dispatcher, applicationMode, manageAccount, brivoViaService, sharedSettingsRepository)
        {
            this.applicationMode.ModeChanged += ApplicationMode_ModeChanged;
        }

        /// <summary>
        /// Appends without checking for an existing trial banner, so calling it twice lists two.
        /// </summary>
        public void AddBanderol(UwpTrialBanderolViewModel trialBanderolVM)
        {
            Banderols.Add(trialBanderolVM);
        }

        private void ApplicationMode_ModeChanged(object? sender, ApplicationModeChangedEventArgs args)
        {
            HandleApplictionModeChanged(args);

            // Only a premium mode clears banners here; a change to a non-premium mode is left
            // entirely to the base handling.
            if (args.NewMode.IsPremium)
            {
                RemoveBanderolCore<UwpTrialBanderolViewModel>();
                RemoveBanderolCore<ViewModeBanderolViewModel>();
            }
        }
    }
}
