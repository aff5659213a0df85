/*
 * Analytics tracker that handles page views as a stack: push a location, pop the latest one, or
 * set a tab.
 */
namespace MiraLor.Utils.Analytics
{
    public interface INavigationAnalyticsTracker : IAnalyticsTracker
    {
        void PushPageView(string location, string title = null);
        void PopPageView();
        void SetPageViewTab(string location, string tab, string title = null);
    }
}
