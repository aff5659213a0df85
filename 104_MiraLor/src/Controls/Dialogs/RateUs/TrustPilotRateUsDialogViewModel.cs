/*
 * A rate-us view model that sends negative ratings to a configured URL and positive ratings to a
 * Trustpilot link. On open, the anonymous positive link is set before the base open logic runs.
 * The link is then swapped for a personal review invitation when the user is logged in. The
 * display time is saved on open and the survey version on rate.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.BrivoVia;
using MiraLor.DialogServices;
using MiraLor.Feedback;
using MiraLor.Settings;
using MiraLor.TagManager.Providers.RateUs;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.Controls.Dialogs.RateUs
{
    public class TrustPilotRateUsDialogViewModel : RateUsDialogViewModel
    {
        private readonly BrivoViaService brivoVia;
        private OfficeSuite.TagManager.RateUs.RateUsConfiguration rateUsConfig;

        /// <summary>
        /// Starts empty and holds the anonymous link from dialog open until the lookup below
        /// completes.
        /// </summary>
        private string rateUrl = string.Empty;

        public TrustPilotRateUsDialogViewModel(
            IRateUsConfigurationProvider rateUsConfigProvider,
            BrivoViaService brivoVia,
            IGA4Analytics ga4Analytics,
            ISharedSettingsRepository sharedSettingsRepository,
            IEngagementDialogsSessionState engagementDialogsSessionState,
            IRecordFeedbackDialogService recordFeedbackDialogService,
            IRecordFeedbackSession recordFeedbackSession)
            : base(ga4Analytics, sharedSettingsRepository, engagementDialogsSessionState, recordFeedbackDialogService, recordFeedbackSession)
        {
            this.brivoVia = brivoVia;
            this.rateUsConfig = rateUsConfigProvider.GetRateUsConfig();
        }

        protected override string PositiveRateApplicationUrl => this.rateUrl;

        protected override string NegativeRateApplicationUrl => this.rateUsConfig.RateUsNegativeUrl;

        /// <summary>
        /// Because this is async void, the base open logic finishes before the await, and the
        /// anonymous link stays in use until the lookup returns.
        /// </summary>
        public override async void OnDialogOpened(IDialogParameters parameters)
        {
            // Set first so that anything reading PositiveRateApplicationUrl during base opening
            // gets the anonymous link rather than an empty string.
            this.rateUrl = this.rateUsConfig.RateUsPositiveAnonymousUrl;
            base.OnDialogOpened(parameters);

            this.rateUrl = await GetRateApplicationUrl();
        }

        protected override void UpdateSettingsOnOpen()
        {
            // Saved in UTC.
            this.sharedSettingsRepository.Write(settings => settings.LastDisplay = DateTime.UtcNow);
        }

        protected override void UpdateSettingsOnRate()
        {
            // Records which survey version was rated.
            this.sharedSettingsRepository.Write(settings => settings.LastRatedSurveyVersion = rateUsConfig.SurveyVersion);
        }

        private async Task<string> GetRateApplicationUrl()
        {
            var rateUsPositiveUrl = this.rateUsConfig.RateUsPositiveAnonymousUrl;

            // Any exception from the login check or the lookup is swallowed, so the anonymous link
            // is kept.
            try
            {
                // Users who are not logged in get no lookup and keep the anonymous link.
                if (brivoVia.User.IsLogged)
                {
                    rateUsPositiveUrl = await brivoVia.GetTrustpilotReviewInvitationLink(CancellationToken.None);
                }
            }
            catch
            {
            }

            return rateUsPositiveUrl;
        }
    }
}
