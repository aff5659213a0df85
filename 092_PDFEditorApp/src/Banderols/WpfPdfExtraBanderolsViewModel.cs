/*
 * Manages the app's list of banners. All services except promo availability go to the base banner
 * view model. Promo availability is used only to listen for state changes: the extend-license
 * banner is removed when the winback state turns to noPromo, and the long-term free-user banner is
 * removed when its promo state does. Callers can add a banner, which first clears any earlier
 * banner of that type. The sort comparer adds the extend-license banner to the ordering.
 */
using PDFEditorApps.Banderols.ExtendLicenseBanderol;
using MiraLor;
using Prism.Events;
using System.Windows;
using System.Windows.Threading;
using MiraLor.Banderols.UI;
using MiraLor.AppMode;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Account;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.WebServices;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.DialogServices;
using System;
using MiraLor.Banderols.UI.UpdateBanderol;
using MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;
using OfficeSuite.Settings;
using MiraLor.AutoUpdate;
using PDFEditorApp.InApps;
using MiraLor.Controls.Dialogs.Trial;

namespace PDFEditorApp.Banderols
{
    public class WpfPdfExtraBanderolsViewModel : WpfBanderolsViewModel
    {
        public WpfPdfExtraBanderolsViewModel(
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
            IPromoAvailability promoAvailability,
            TrialDurationGetter trialDurationGetter,
            MiraLor.Utils.Analytics.IGA4Analytics analytics,
            MiraLor.Controls.Dialogs.Winback.IWinbackAdmission winbackAdmission,
            QuareFen.Core.Contracts.Interfaces.IDateTimeProvider dateTimeProvider)
            : base(
            dispatcher,
            applicationMode,
            urlBuilder,
            manageAccount,
            brivoViaService,
            trialAvailability,
            upgrader,
            inAppsProvider,
            viewModeConfigProvider,
            dialogService,
            banderolChangedNotificationFactory,
            sharedSettingsRepository,
            updateChannelStore,
            trialDurationGetter,
            analytics,
            winbackAdmission,
            dateTimeProvider)
        {
            // Only noPromo removes the banner; any other winback state leaves the list unchanged.
            promoAvailability.WinBackStateChanged += (_, state) =>
            {
                if (state == MiraLor.Controls.Dialogs.WinBack.WinbackState.noPromo)
                {
                    RemoveBanderolCore<PdfExtraExtendLicenseBanderolViewModel>();
                }
            };

            // The long-term free-user banner is removed when the promo state becomes noPromo.
            promoAvailability.LongTermFreeUserPromoStateChanged += (_, state) =>
            {
                if (state == PDFEditor.Apps.Common.Utils.LongTermFreeUserPromoState.noPromo)
                {
                    RemoveBanderolCore<LongTermFreeUserBanderol.LongTermFreeUserBanderolViewModel>();
                }
            };
        }

        /// <summary>
        /// RemoveBanderolCore&lt;T&gt; runs before the add, so an earlier banner of the same type
        /// is cleared first. T is inferred from the static type of the argument, so a banner passed
        /// as plain BanderolViewModel targets that base type, not its runtime type.
        /// </summary>
        public void AddBanderol<T>(T banderol) where T : BanderolViewModel
        {
            this.RemoveBanderolCore<T>();
            this.Banderols.Add(banderol);
        }

        /// <summary>
        /// A new comparer is built on each call. Its static constructor has already added the
        /// extend-license banner to the shared order table by the time any instance exists.
        /// </summary>
        protected override BanderolNameComparer GetComparer()
        {
            return new PdfExtraBanderolNameComparer();
        }
    }
}
