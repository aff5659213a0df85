/*
 * Backs the in-app survey prompt, and construction itself counts as a display: it logs an
 * automatic shown event and sets ShowSurvey to true. Taking the survey opens a personalised survey
 * URL through the shell and marks the survey taken. Closing records a dismissal and releases the
 * settings provider. Remind-me-later hides the prompt and shows it again after a one-shot 24-hour
 * timer. A SurveyAlreadyTakenChanged event from the provider also hides the prompt.
 */
using QuareFen.Configuration.Installer;
using QuareFen.Constants.AppInfo;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.DeviceIdentification;
using MiraLor.AppMode;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Utils.Analytics;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Diagnostics;
using System.Timers;
using System.Windows;
using System.Windows.Threading;

namespace MiraLor.Controls.SurveyDuringUsage
{
    public class SurveyDuringUsageViewModel : BindableBase
    {
        private const double RemindMeLaterIntervalMs = 86400000;//24 hours => 24 * 3600 * 1000

        private readonly string surveyUsagePremiumUrl;
        private readonly string surveyUsageFreeUrl;
        private readonly ISurveyDuringUsageSettingsProvider settingsProvider;
        private readonly IGA4Analytics ga4Analytics;
        private readonly IBrivoViaService brivoViaService;
        private readonly ILogger logger;
        private readonly BrivoViaAppInfo appInfo;
        private readonly IInstallDataRegistries installRegistries;
        private readonly IApplicationMode applicationMode;
        private readonly IDeviceIdService deviceIdService;
        private readonly IOfficeSuiteUrlBuilder urlBuilder;

        /// <summary>
        /// Created lazily by StartTimer and set back to null by CleanupTimer; a non-null value
        /// means a reminder is pending.
        /// </summary>
        private System.Timers.Timer remindMeLaterTimer;

        #region Public Properties

        private bool showSurvey;
        public bool ShowSurvey
        {
            get => showSurvey;
            set => SetProperty(ref showSurvey, value);
        }

        #endregion

        #region Commands

        private DelegateCommand takeSurveyCommand;
        public System.Windows.Input.ICommand TakeSurveyCommand => takeSurveyCommand;

        private DelegateCommand closeCommand;
        public System.Windows.Input.ICommand CloseCommand => closeCommand;

        private DelegateCommand remindMeLaterCommand;
        public System.Windows.Input.ICommand RemindMeLaterCommand => remindMeLaterCommand;

        #endregion

        #region Methods

        public SurveyDuringUsageViewModel(
            ISurveyDuringUsageSettingsProvider settingsProvider,
            IGA4Analytics ga4Analytics,
            IBrivoViaService brivoViaService,
            ILogger logger,
            string surveyUsagePremiumUrl,
            string surveyUsageFreeUrl,
            IOfficeSuiteUrlBuilder urlBuilder,
            BrivoViaAppInfo appInfo,
            IInstallDataRegistries installRegistries,
            IApplicationMode applicationMode,
            IDeviceIdService deviceIdService)
        {
            this.settingsProvider = settingsProvider;
            // Subscribed first so that a taken flag reported while the prompt is up hides it; both
            // Close and the handler itself unsubscribe.
            this.settingsProvider.SurveyAlreadyTakenChanged += SettingsProvider_SurveyAlreadyTakenChanged;

            this.ga4Analytics = ga4Analytics;
            // Tracked at construction, so each new view model counts as one automatic display.
            this.ga4Analytics.TrackSurveyDuringUsageShown(TriggeredBySource.auto.ToString());

            this.brivoViaService = brivoViaService;
            this.logger = logger;

            this.surveyUsagePremiumUrl = surveyUsagePremiumUrl;
            this.surveyUsageFreeUrl = surveyUsageFreeUrl;
            this.urlBuilder = urlBuilder;
            this.appInfo = appInfo;
            this.installRegistries = installRegistries;
            this.applicationMode = applicationMode;
            this.deviceIdService = deviceIdService;

            Initialize();

            InitCommands();
        }

        private void TakeSurvey()
        {
            // Hidden before the URL is opened, so the prompt stays hidden even if opening fails
            // and the error is only logged.
            ShowSurvey = false;

            // Keeps the first two characters of the four-letter language code as the survey
            // language.
            string lang = OfficeSuite.Localization.FourLetterLanguageProvider.Instance.Code.Substring(0, 2);

            bool isPremium = applicationMode.IsPremium;

            try
            {
                string installerAnalyticsId = string.Empty;
                installRegistries.TryReadInstallerAnalyticsId(out installerAnalyticsId);

                var appId = appInfo.AppId;

                var brivoViaUser = brivoViaService.User;
                // The account is sent only for a logged-in user; otherwise the parameter is an
                // empty string.
                var brivoViaUserId = brivoViaUser.IsLogged ? brivoViaUser.Account : string.Empty;

                var deviceId = deviceIdService.GetDeviceId();

                string fullSurveyUrl = string.Empty;
                string baseSurveyUrl = string.Empty;

                // Premium and free users get different base survey URLs, and both receive the same
                // identifying parameters.
                if (isPremium)
                {
                    fullSurveyUrl = urlBuilder.BuildSurveyUsageUrl(
                        surveyUsagePremiumUrl,
                        user_pseudo_id: installerAnalyticsId,
                        application_id: appId,
                        account_id: brivoViaUserId,
                        device_id: deviceId,
                        language: lang);

                    baseSurveyUrl = surveyUsagePremiumUrl;
                }
                else
                {
                    fullSurveyUrl = urlBuilder.BuildSurveyUsageUrl(
                        surveyUsageFreeUrl,
                        user_pseudo_id: installerAnalyticsId,
                        application_id: appId,
                        account_id: brivoViaUserId,
                        device_id: deviceId,
                        language: lang);

                    baseSurveyUrl = surveyUsageFreeUrl;
                }

                // UseShellExecute hands the URL to the shell, which opens it with the system's
                // default handler, such as the browser.
                var psi = new ProcessStartInfo
                {
                    FileName = fullSurveyUrl,
                    UseShellExecute = true
                };

                Process.Start(psi);

                // Set only after Process.Start returns without throwing, so a failed launch leaves
                // the survey untaken and eligible again.
                settingsProvider.SurveyAlreadyTaken = true;

                // Analytics records the base URL rather than the built one.
                ga4Analytics.TrackSurveyDuringUsageClicked(baseSurveyUrl);
            }
            catch (Exception ex)
            {
                logger.LogError($"Open survey Url failed with exception: {ex.Message}", ex);
            }
        }

        private void Close()
        {
            // The count and the time feed the display manager's maximum-dismissal and cooldown
            // checks on later evaluations.
            settingsProvider.CloseClickCount++;
            settingsProvider.LastCloseClickDateUtc = DateTime.UtcNow;

            settingsProvider.SurveyAlreadyTakenChanged -= SettingsProvider_SurveyAlreadyTakenChanged;
            // With the shown provider, disposing ends its settings subscription, so no further
            // SurveyAlreadyTakenChanged events arrive.
            settingsProvider.Dispose();

            ga4Analytics.TrackSurveyDuringUsageClicked("Dismiss");
        }

        private void RemindMeLater()
        {
            ShowSurvey = false;

            ga4Analytics.TrackSurveyDuringUsageClicked("Remindme");

            // StartTimer does nothing while a reminder is pending, so clicking again does not push
            // the 24 hours back.
            StartTimer();
        }

        private void StartTimer()
        {
            if (remindMeLaterTimer == null)
            {
                // AutoReset false makes the timer fire once, so the prompt is shown again a single
                // time per reminder.
                remindMeLaterTimer = new System.Timers.Timer(RemindMeLaterIntervalMs) { AutoReset = false };
                remindMeLaterTimer.Elapsed += RemindMeLaterTimer_Elapsed;
                remindMeLaterTimer.Start();
            }
        }

        private void RemindMeLaterTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the timer cleanup and
            // the bound ShowSurvey change are moved onto the UI dispatcher.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                CleanupTimer();
                ShowSurvey = true;
            });
        }

        private void CleanupTimer()
        {
            if (remindMeLaterTimer != null)
            {
                remindMeLaterTimer.Stop();
                remindMeLaterTimer.Elapsed -= RemindMeLaterTimer_Elapsed;
                remindMeLaterTimer.Dispose();
                // Clearing the field lets a later RemindMeLater start a fresh timer.
                remindMeLaterTimer = null;
            }
        }

        private void ResetCloseClickCount()
        {
            settingsProvider.CloseClickCount = 0;
        }

        private void Initialize()
        {
            ShowSurvey = true;
        }

        private void SettingsProvider_SurveyAlreadyTakenChanged(object sender, EventArgs e)
        {
            ShowSurvey = false;

            // Unsubscribes after the first notification, so later changes no longer affect this
            // view model.
            settingsProvider.SurveyAlreadyTakenChanged -= SettingsProvider_SurveyAlreadyTakenChanged;
        }

        private void InitCommands()
        {
            takeSurveyCommand = new DelegateCommand(TakeSurvey);
            closeCommand = new DelegateCommand(Close);
            remindMeLaterCommand = new DelegateCommand(RemindMeLater);
        }

        #endregion
    }
}
