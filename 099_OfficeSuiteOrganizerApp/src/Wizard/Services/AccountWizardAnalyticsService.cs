/*
 * Reports the outcome of one run of the account setup wizard as a series of analytics events.
 * TrySendWizardCompletedAnalyticsEvent first works out from the application's account count
 * whether this is the first account, then sends a completion event. It follows that with success
 * and calendar events, or with cancellation and per-failure events, then per-flag
 * auto-configuration, manual-setup and server provider events. Every event passes through
 * SendAnalytic, which hides tracker errors so that one failed send does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiraLor.Utils.Analytics;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Analytics;

namespace OfficeSuite.Organizer.App.Wizard.Services;

internal class AccountWizardAnalyticsService : IAccountWizardAnalyticsService
{
	private readonly AccountWizardAnalyticsFactory analyticsFactory = new AccountWizardAnalyticsFactory();

	private readonly IApplication application;

	private readonly ILogger logger;

	private readonly IAnalyticsTracker analyticsTracker;

	public AccountWizardAnalyticsService(IApplication application, ILogger logger, IAnalyticsTracker analyticsTracker)
	{
		this.application = application;
		this.logger = logger;
		this.analyticsTracker = analyticsTracker;
	}

	/// <summary>
	/// Returns true only when every step ran; an exception from the context or factory is logged
	/// and gives false, and any events sent before it stay sent.
	/// </summary>
	public bool TrySendWizardCompletedAnalyticsEvent(AccountWizardContext context, AccountWizardPage currentPage, bool accountAdded)
	{
		bool result = false;
		try
		{
			bool isFirstAccount = false;
			// When an account was added it is already counted, so a count of 1 means it is the
			// first; on cancel nothing was added, so the test is a count of 0.
			isFirstAccount = ((!accountAdded) ? (application.UserAccounts.Count() == 0) : (application.UserAccounts.Count() == 1));
			string emailAddress = context.MailPersonalData.EmailAddress;
			Analytic analytic = analyticsFactory.CreateSetupCompletedAnalytic(isFirstAccount, emailAddress);
			SendAnalytic(analytic);
			if (accountAdded)
			{
				Analytic successAnalytic;
				// With calendar host data set, its host is reported as a successful CalDAV URL;
				// otherwise any CalDAV URL the user tried is reported as failed.
				if (context.CalendarHostData != null)
				{
					successAnalytic = analyticsFactory.CreateSetupSuccessfulWithCalendarAccountAnalytic(isFirstAccount, emailAddress);
					Analytic calDavUrlAnalytic = analyticsFactory.CreateSetupSuccessfulCalDavUrlAnalytic(context.CalendarHostData.CalendarHost);
					SendAnalytic(calDavUrlAnalytic);
				}
				else
				{
					successAnalytic = analyticsFactory.CreateSetupSuccessfulAnalytic(isFirstAccount, emailAddress);
					if (!string.IsNullOrEmpty(context.AttemptedCalDavServerUrl))
					{
						Analytic failedCalDavUrlAnalytic = analyticsFactory.CreateSetupFailedCalDavUrlAnalytic(context.AttemptedCalDavServerUrl);
						SendAnalytic(failedCalDavUrlAnalytic);
					}
				}
				SendAnalytic(successAnalytic);
			}
			else
			{
				Analytic cancelledAnalytic = analyticsFactory.CreateSetupCancelledAnalytic(isFirstAccount, emailAddress, currentPage);
				SendAnalytic(cancelledAnalytic);
				// One failure event is sent per recorded mail server connection attempt, each
				// carrying that attempt's error.
				foreach (ConnectionTestResult failedMailServerConnectionAttempt in context.Analytics.FailedMailServerConnectionAttempts)
				{
					Analytic failedAnalytic = analyticsFactory.CreateSetupFailedAnalytic(isFirstAccount, emailAddress, currentPage, failedMailServerConnectionAttempt.Error);
					SendAnalytic(failedAnalytic);
				}
				if (!string.IsNullOrEmpty(context.AttemptedCalDavServerUrl))
				{
					Analytic failedCalDavUrlAnalytic = analyticsFactory.CreateSetupFailedCalDavUrlAnalytic(context.AttemptedCalDavServerUrl);
					SendAnalytic(failedCalDavUrlAnalytic);
				}
			}
			AutoConfigurationAnalytics analytics = context.Analytics.AutoConfiguration;
			// For a flags enum, ToString joins the set flag names with a comma and space, so
			// splitting and parsing each name gives one value per flag; for example A | B becomes
			// A, B and sends two events.
			IEnumerable<AutoConfigurationAnalytics> autoConfigurationValues = from v in analytics.ToString().Split(new string[1] { ", " }, StringSplitOptions.None)
				select (AutoConfigurationAnalytics)Enum.Parse(typeof(AutoConfigurationAnalytics), v);
			foreach (AutoConfigurationAnalytics autoConfigurationAnalytics in autoConfigurationValues)
			{
				Analytic autoConfigurationAnalytic = analyticsFactory.CreateAutoConfigurationAnalytic(emailAddress, autoConfigurationAnalytics);
				SendAnalytic(autoConfigurationAnalytic);
			}
			if (context.ManualSetup)
			{
				Analytic manualSetupAnalytic = analyticsFactory.CreateManualSetupAnalytic(emailAddress);
				SendAnalytic(manualSetupAnalytic);
			}
			Analytic serverProviderAnalytic = analyticsFactory.CreateServerProviderAnalytic(emailAddress, context.ServerProviderType);
			SendAnalytic(serverProviderAnalytic);
			result = true;
		}
		catch (Exception ex)
		{
			logger.LogError(ex);
		}
		return result;
	}

	private void SendAnalytic(Analytic analytic)
	{
		try
		{
			// Any exception, including one from the cast of the parameters, is swallowed here, so
			// the caller's sequence of sends continues.
			analyticsTracker.TrackEvent(analytic.EventName, (Dictionary<string, object>)analytic.EventParameters);
		}
		catch
		{
		}
	}
}
