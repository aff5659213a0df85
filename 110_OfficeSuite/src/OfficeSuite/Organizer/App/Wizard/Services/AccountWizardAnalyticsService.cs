/*
 * Reports the outcome of one account wizard run as a series of tracking events.
 * TrySendWizardCompletedAnalyticsEvent reads the wizard context and the app's current account
 * count, and asks the factory for each event. It sends them in a fixed order: the setup event,
 * then either a success event or a cancelled event plus one failed event per recorded connection
 * failure, then one event per auto-configuration flag, a manual-setup event when manual setup was
 * used, and last the chosen server provider. Send errors are swallowed one event at a time, while
 * any other error ends the run early and is logged.
 */
using System;
using System.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.App.Wizard.Data;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Analytics;

namespace OfficeSuite.Organizer.App.Wizard.Services
{
    internal class AccountWizardAnalyticsService : IAccountWizardAnalyticsService
    {
        private readonly IApplication application;
        private readonly ILogger logger;
        /// <summary>
        /// The factory holds no state, so this one instance serves every call.
        /// </summary>
        private readonly AccountWizardAnalyticsFactory analyticsFactory = new AccountWizardAnalyticsFactory();

        public AccountWizardAnalyticsService(IApplication application, ILogger logger)
        {
            this.application = application;
            this.logger = logger;
        }

        /// <summary>
        /// Returns true only if every step ran without throwing. A false result does not undo
        /// events that were already sent before the failure.
        /// </summary>
        public bool TrySendWizardCompletedAnalyticsEvent(AccountWizardContext context, AccountWizardPage currentPage, bool accountAdded)
        {
            bool AddWizardCompletedAnalyticsEventSuccessful = false;
            try
            {
                bool firstTime;
                // The expected count differs by branch. With one account in the app, an added
                // account means first time (1 == 1), while a cancelled run means an additional
                // account (1 != 0).
                if (accountAdded)
                {
                    // Our account was added already, so it is counted
                    firstTime = this.application.UserAccounts.Count() == 1;
                }
                else
                {
                    // If the account was not added, first time means there are no accounts
                    firstTime = this.application.UserAccounts.Count() == 0;
                }

                string email = context.MailPersonalData.EmailAddress;

                // Mail Account Setup - mandatory event
                Analytic setupAnalytic = analyticsFactory.CreateSetupAnalytic(firstTime, email);
                this.SendAnalytic(setupAnalytic);

                if (accountAdded)
                {
                    Analytic setupSuccessfulEvent = null;
                    // A non-null CalendarHostData picks the "Added Account + Calendar" event
                    // instead of the plain success event, so only one of the two is sent.
                    if (context.CalendarHostData != null)
                        setupSuccessfulEvent = analyticsFactory.CreateSetupSuccessfulWithCalendarAccountAnalytic(firstTime, email);
                    else
                        setupSuccessfulEvent = analyticsFactory.CreateSetupSuccessfulAnalytic(firstTime, email);

                    this.SendAnalytic(setupSuccessfulEvent);
                }
                else // If account not added, cancelled or failed
                {
                    Analytic setupCancelledEvent = analyticsFactory.CreateSetupCancelledAnalytic(firstTime, email, currentPage);
                    this.SendAnalytic(setupCancelledEvent);

                    // Navigated to failed page(s)?
                    var failedMailServerConnectionAttempts = context.Analytics.FailedMailServerConnectionAttempts;
                    // Each failed attempt becomes its own event, tagged with the page the wizard
                    // ended on rather than the page where the attempt failed. If there were no
                    // attempts, no failed events are sent.
                    foreach (var connectionAttempt in failedMailServerConnectionAttempts)
                    {
                        Analytic setupFailedEvent = analyticsFactory.CreateSetupFailedAnalytic(firstTime, email, currentPage, connectionAttempt.Error);
                        this.SendAnalytic(setupFailedEvent);
                    }
                }

                var autoConfigurationFlag = context.Analytics.AutoConfiguration;
                // Splits the text form of the flags value on ", " and parses each name back into a
                // flag. A combined value such as A | B therefore yields two events, one for A and
                // one for B.
                var autoConfigurationAnalyticsFlags = autoConfigurationFlag.ToString().Split(new string[] { ", " }, StringSplitOptions.None).Select(v => (AutoConfigurationAnalytics)Enum.Parse(typeof(AutoConfigurationAnalytics), v)).ToList();
                foreach (var autoConfigurationAnalyticsFlag in autoConfigurationAnalyticsFlags)
                {
                    Analytic autoConfigurationResultAnalytic = analyticsFactory.CreateAutoConfigurationAnalytic(email, autoConfigurationAnalyticsFlag);
                    this.SendAnalytic(autoConfigurationResultAnalytic);
                }

                // Find out whether manual setup was used
                if (context.ManualSetup)
                {
                    Analytic manualSetupAnalytic = analyticsFactory.CreateManualSetupAnalytic(email);
                    this.SendAnalytic(manualSetupAnalytic);
                }

                // Sent whether or not the account was added, as the last event of the run.
                var serverProviderAnalytic = analyticsFactory.CreateServerProviderAnalytic(email, context.ServerProviderType);
                SendAnalytic(serverProviderAnalytic);

                AddWizardCompletedAnalyticsEventSuccessful = true;
            }
            catch (Exception exception)
            {
                // Reached only by failures outside SendAnalytic, such as a null MailPersonalData
                // or Analytics in the context. The result then stays false.
                logger.LogException(exception);
            }

            return AddWizardCompletedAnalyticsEventSuccessful;
        }

        private void SendAnalytic(Analytic analytic)
        {
            try
            {
                // The category is fixed, so each Analytic supplies only its action, its dimension
                // pairs and its label.
                MiraLor.Utils.Analytics.MSAnalytics.TrackEvent(analytic.Action, "Account Setup Wizard", analytic.DimensionPairs, analytic.Label, null, false);
            }
            catch
            {
                // catch any exceptions as we dont want to break the UX flow when sending an analytics error
            }
        }
    }
}
