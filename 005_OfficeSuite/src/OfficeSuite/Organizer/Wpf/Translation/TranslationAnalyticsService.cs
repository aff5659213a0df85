using MiraLor.Utils.Analytics;
using OfficeSuite.Organizer.Core.Translation;
using OfficeSuite.Organizer.Wpf.Analytics;

namespace OfficeSuite.Organizer.Wpf.Translation;

/// <summary>
/// Sends the mail translation events; every Try method returns false instead of throwing, so a
/// reporting failure never stops a translation.
/// </summary>
internal class TranslationAnalyticsService(IAnalyticsTracker analyticsTracker) : ITranslationAnalyticsService
{
    private const string EventName = "mail_translation";

    public bool TrySendTranslationSuccessfulAnalytics() => TrySend("Translation Successful");

    public bool TrySendTranslationLimitPerUserReachedAnalytics() => TrySend("Translation Limit Per User Reached");

    public bool TrySendTranslationLimitPerEmailReachedAnalytics() => TrySend("Translation Limit Per Email Reached");

    private bool TrySend(string action) => new Analytic(EventName, ("action", action)).TrySend(analyticsTracker);
}
