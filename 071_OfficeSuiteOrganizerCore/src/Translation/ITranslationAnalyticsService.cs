/*
 * Sends analytics for successful translations and for reached per-user or per-email limits, with
 * each call returning a bool.
 */
namespace OfficeSuite.Organizer.Core.Translation
{
    public interface ITranslationAnalyticsService
    {
        bool TrySendTranslationSuccessfulAnalytics();
        bool TrySendTranslationLimitPerUserReachedAnalytics();
        bool TrySendTranslationLimitPerEmailReachedAnalytics();
    }
}
