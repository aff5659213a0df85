/*
 * Adds the WPF window's own mode-change rules on top of the shared banderol handling. It
 * subscribes to ApplicationMode.ModeChanged and, on each change, adds or removes trial, sign-in,
 * view mode, winback promotion and expiring licence banderols before passing the same arguments to
 * HandleApplictionModeChanged. Trial lengths come from an awaited lookup, so the handler is async
 * void, and the shared rules run only after any awaited lookup on that path has finished. Winback
 * and expiring-subscription rules are gated by the overridable ShouldHandleWinbackMode.
 */
using Microsoft.Win32;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using MiraLor.EventArguments;
using MiraLor.Account;
using MiraLor.AppMode;
using MiraLor.AutoUpdate;
using MiraLor.Banderols.UI;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.Winback;
using MiraLor.DialogServices;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.OfficeSuiteUrl;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils.Analytics;
using System;
using System.Linq;
using System.Windows.Threading;
using MiraLor.Banderols.UI.UpdateBanderol;
using OfficeSuite.Settings;
using BanderolNameComparer = MiraLor.Banderols.UI.UpdateBanderol.BanderolNameComparer;

namespace MiraLor.Banderols.UI
{
    public class WpfBanderolsViewModel : BanderolsViewModelBase
    {
        private readonly ITrialAvailability trialAvailability;
        private readonly IUpgrader upgrader;
        private readonly IInApps inAppsProvider;
        private readonly IViewModeConfigurationProvider viewModeConfigProvider;
        private readonly IDialogsService dialogService;
        private readonly IOfficeSuiteUrlBuilder urlBuilder;
        private readonly Func<BanderolChangedNotification> banderolChangedNotificationFactory;
        private readonly IUpdateChannelStore updateChannelStore;
        private readonly TrialDurationGetter trialDurationGetter;
        private readonly IGA4Analytics analytics;
        private readonly IWinbackAdmission winbackAdmission;
        private readonly IDateTimeProvider dateTimeProvider;

        public WpfBanderolsViewModel(
            Dispatcher dispatcher,
            ApplicationMode applicationMode,
            IOfficeSuiteUrlBuilder urlBuilder,
            IManageAccount manageAccount,
            IBrivoViaService brivoViaService,
            ITrialAvailability trialAvailability,
            IUpgrader upgrader,
            IInApps inAppsProvider,
            IViewModeConfigurationProvider viewModeConfigProvider,
            IDialogsService dialogService,
            Func<BanderolChangedNotification> banderolChangedNotificationFactory,
            ISharedSettingsRepository sharedSettingsRepository,
            IUpdateChannelStore updateChannelStore,
            TrialDurationGetter trialDurationGetter,
            IGA4Analytics analytics,
            IWinbackAdmission winbackAdmission,
            IDateTimeProvider dateTimeProvider)
            : base(dispatcher, applicationMode, manageAccount, brivoViaService, sharedSettingsRepository)
        {
            this.trialAvailability = trialAvailability;
            this.upgrader = upgrader;
            this.inAppsProvider = inAppsProvider;
            this.viewModeConfigProvider = viewModeConfigProvider;
            this.dialogService = dialogService;
            this.urlBuilder = urlBuilder;
            this.banderolChangedNotificationFactory = banderolChangedNotificationFactory;
            this.updateChannelStore = updateChannelStore;
            this.trialDurationGetter = trialDurationGetter;
            this.analytics = analytics;
            this.winbackAdmission = winbackAdmission;
            this.dateTimeProvider = dateTimeProvider;

            // The base constructor does not subscribe to mode changes; this subscription drives
            // both the rules below and the shared ones.
            applicationMode.ModeChanged += ApplicationMode_ModeChanged;
        }

        /// <summary>
        /// Because the handler is async void, the event raiser does not wait for it. Exceptions
        /// from the awaited lookups are swallowed by the empty catch blocks, so a failed lookup
        /// simply leaves the banderol out.
        /// </summary>
        private async void ApplicationMode_ModeChanged(object sender, ApplicationModeChangedEventArgs args)
        {
            if (args.OldMode.IsViewMode && !args.NewMode.IsViewMode)
            {
                if (args.NewMode.IsFree)
                {
                    // don't add the trial banderol if it is already in the collection
                    if (!Banderols.Any(banderol => banderol.GetType() == typeof(TrialBanderol.TrialBanderolViewModel)))
                    {
                        try
                        {
                            // Get the trial duration and add the banderol
                            int trialDays = await trialDurationGetter.GetTrialPeriodForSubscription(inAppsProvider.InApps());
                            TrialBanderol.TrialBanderolViewModel trialBanderol = new TrialBanderol.TrialBanderolViewModel(trialAvailability, trialDays, upgrader);
                            AddBanderol(trialBanderol);
                        }
                        catch { }
                    }
                }
            }
            else if (!args.OldMode.IsViewMode && args.NewMode.IsViewMode)
            {
                if (args.NewMode.IsFree)
                {
                    var config = viewModeConfigProvider.GetViewModeConfig();

                    // There are three outcomes: sign-in required and logged out adds a sign-in
                    // banderol; sign-in not required adds a view mode banderol; sign-in required
                    // but already logged in adds nothing.
                    if (config.SignInToEdit && !brivoViaService.User.IsLogged)
                    {
                        var banderol = new SignInBanderol.SignInBanderolViewModel(dialogService, analytics, config.IsSignInToEditImprovementsEnabled);
                        AddBanderol(banderol);
                    }
                    else if (!config.SignInToEdit)
                    {
                        try
                        {
                            bool showTrialBanner = trialAvailability.IsTrialAvailable;
                            // The duration lookup is skipped when no trial is available, and 0
                            // days is passed together with showTrialBanner false.
                            int trialDays = showTrialBanner ? await trialDurationGetter.GetTrialPeriodForSubscription(inAppsProvider.InApps()) : 0;
                            var viewModeBanderol = new ViewModeBanderol.ViewModeBanderolViewModel(showTrialBanner, upgrader, trialDays);
                            AddBanderol(viewModeBanderol);
                        }
                        catch { }
                    }
                }

                // Runs on every entry into view mode, free or not, after any awaited lookup above
                // has finished.
                RemoveBanderolCore<TrialBanderol.TrialBanderolViewModel>();
            }

            // When this returns false, neither winback nor expiring licence banderols change on
            // this event.
            if (ShouldHandleWinbackMode())
            {
                if (!args.OldMode.IsInWinback && args.NewMode.IsInWinback)
                {
                    WinbackPromoBanderolViewModel winbackPromoBanderol = new WinbackPromoBanderolViewModel(analytics, upgrader, trialAvailability.IsTrialAvailable);
                    AddBanderol(winbackPromoBanderol);
                }
                else if (args.OldMode.IsInWinback && !args.NewMode.IsInWinback)
                {
                    RemoveBanderolCore<WinbackPromoBanderolViewModel>();
                }

                // Checked only on the transition to having expiring subscriptions. A subscription
                // that later moves under 14 days gets no banderol until the flag clears and sets
                // again.
                if (!args.OldMode.HasExpiringSubscriptions && args.NewMode.HasExpiringSubscriptions && args.NewMode.IsPremium)
                {
                    if (applicationMode.TryGetLatestExpiringSubscription(out OfficeSuite.BrivoVia.Data.ExpiringSubscription subscriptionData))
                    {
                        var daysUntil = new DateTimeCalculator(dateTimeProvider).TotalDaysUntil(subscriptionData.ExpirationTime);
                        // The cast truncates toward zero: 13.9 days gives 13 and shows the
                        // banderol, 14.2 gives 14 and does not, and -0.5 would give 0 and still
                        // show it.
                        var daysLeft = (int)daysUntil;
                        if (daysLeft < 14)
                        {
                            var extendLicenseBanderol = new ExtendLicenseBanderol.ExtendLicenseBanderolViewModel(upgrader, daysLeft, analytics, subscriptionData.ExpirationTime, trialAvailability.IsTrialAvailable, dateTimeProvider);
                            AddBanderol(extendLicenseBanderol);
                        }
                    }
                }
                else if (args.OldMode.HasExpiringSubscriptions && !args.NewMode.HasExpiringSubscriptions)
                {
                    RemoveBanderolCore<ExtendLicenseBanderol.ExtendLicenseBanderolViewModel>();
                }
            }

            // The shared base rules run last, after the additions and removals above. Leaving view
            // mode, for example, adds the trial banderol here, then removes the view mode and
            // sign-in banderols there.
            HandleApplictionModeChanged(args);
        }

        /// <summary>
        /// Replace rule: the newest extend-licence banderol takes the place of any existing one.
        /// </summary>
        public void AddBanderol(ExtendLicenseBanderol.ExtendLicenseBanderolViewModel banderol)
        {
            RemoveBanderolCore<ExtendLicenseBanderol.ExtendLicenseBanderolViewModel>();
            Banderols.Add(banderol);
        }

        /// <summary>
        /// Appends without a duplicate check; ApplicationMode_ModeChanged checks for an existing
        /// trial banderol before calling this.
        /// </summary>
        public void AddBanderol(TrialBanderol.TrialBanderolViewModel trialBanderol)
        {
            Banderols.Add(trialBanderol);
        }

        public void AddBanderol(WinbackPromoBanderolViewModel banderol)
        {
            RemoveBanderolCore<WinbackPromoBanderolViewModel>();
            Banderols.Add(banderol);
        }

        /// <summary>
        /// A subclass can override this to turn winback and expiring-licence handling on or off
        /// regardless of the admission service.
        /// </summary>
        protected virtual bool ShouldHandleWinbackMode()
        {
            return winbackAdmission.IsWinbackEnabled;
        }
    }
}
