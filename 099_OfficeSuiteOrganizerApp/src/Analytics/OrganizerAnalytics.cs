/*
 * Forwards startup timing to the GA4 service and turns a DailyEventsInfo snapshot into a fixed
 * series of tracker events. These cover the thread view mode, account counts, each distinct mail
 * domain, and one account_info event per protocol flag that is set.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.App.Analytics;

public class OrganizerAnalytics : IOrganizerAnalytics
{
    private readonly MiraLor.Utils.Analytics.IGA4Analytics commonDotNetAnalytics;
    private readonly MiraLor.Utils.Analytics.IAnalyticsTracker analyticsTracker;
    public OrganizerAnalytics(MiraLor.Utils.Analytics.IGA4Analytics commonDotNetAnalytics,
        MiraLor.Utils.Analytics.IAnalyticsTracker analyticsTracker)
    {
        this.commonDotNetAnalytics = commonDotNetAnalytics;
        this.analyticsTracker = analyticsTracker;
    }

    public void TrackTimeSinceProcessStart(string key)
    {
        commonDotNetAnalytics.TrackTimeSinceProcessStart(key);
    }


    public void SendDailyEvents(DailyEventsInfo dailyEventsInfo)
    {
        // A MailListViewMode of 1 reports "ConversationView". Any other value reports
        // "NormalView".
        analyticsTracker.TrackEvent("mail_threads", new Dictionary<string, object>
        {
            {"threads_view", dailyEventsInfo.MailListViewMode == 1 ? "ConversationView" : "NormalView"},
        });
        // Total and online counts go out as two separate "accounts" events rather than one
        // combined event.
        analyticsTracker.TrackEvent("accounts", new Dictionary<string, object>
        {
            {"total_accounts_count", dailyEventsInfo.TotalAccountsCount},
        });
        analyticsTracker.TrackEvent("accounts", new Dictionary<string, object>
        {
            {"online_accounts_count", dailyEventsInfo.OnlineAccountsCount},
        });

        // Distinct drops repeats. For example, domains [a, a, b] produce two events.
        foreach (var mailAccountDomain in dailyEventsInfo.MailAccountDomains.Distinct())
        {
            analyticsTracker.TrackEvent("accounts", new Dictionary<string, object>
            {
                {"mail_account_domain", mailAccountDomain},
            });
        }

        // Worked example: with HasImapAccount and HasExchangeAccount true and HasEwsAccounts
        // false, two account_info events go out, imap and exchange, each with has_ews_accounts
        // "no".
        var hasEwsAccounts = dailyEventsInfo.HasEwsAccounts ? "yes" : "no";
        if (dailyEventsInfo.HasImapAccount)
        {
            SendAccountInfoEvent("imap", ("has_ews_accounts", hasEwsAccounts));
        }

        if (dailyEventsInfo.HasPop3Account)
        {
            SendAccountInfoEvent("pop3", ("has_ews_accounts", hasEwsAccounts));
        }

        if (dailyEventsInfo.HasExchangeAccount)
        {
            SendAccountInfoEvent("exchange", ("has_ews_accounts", hasEwsAccounts));
        }

        if (dailyEventsInfo.HasGraphAccount)
        {
            SendAccountInfoEvent("graph", ("has_ews_accounts", hasEwsAccounts));

        }
    }

    /// <summary>
    /// Builds the payload from protocol_type plus the extra pairs. The indexer assignment means a
    /// repeated key, including "protocol_type", takes the last value instead of throwing.
    /// </summary>
    private void SendAccountInfoEvent(string protocolType, params (string key, object value)[] additionalParameters)
    {

        var sendParams = new Dictionary<string, object>
        {
            { "protocol_type", protocolType },
        };
        foreach (var (key, value) in additionalParameters)
        {
            sendParams[key] = value;
        }

        analyticsTracker.TrackEvent("account_info", sendParams);
    }

}
