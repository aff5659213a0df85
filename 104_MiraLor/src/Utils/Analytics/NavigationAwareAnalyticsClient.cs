/*
 * Wraps an AnalyticsClient and sends page-view navigation to its own NavigationTracker. Any event
 * that is not a page_view gets the current page location added before it is forwarded.
 */
using System.Collections.Generic;

namespace MiraLor.Utils.Analytics;

public class NavigationAwareAnalyticsClient : INavigationAnalyticsTracker, IAnalyticsTracker
{
    readonly AnalyticsClient analyticsClient;
    readonly NavigationTracker navigationTracker;

    public NavigationAwareAnalyticsClient(AnalyticsClient analyticsClient)
    {
        this.analyticsClient = analyticsClient;
        navigationTracker = new NavigationTracker(analyticsClient);
    }

    public void TrackEvent(string name)
    {
        TrackEvent(name, null);
    }

    public void TrackEvent(string name, Dictionary<string, object>? parameters)
    {
        // page_view events are skipped here because the tracker builds their page_location itself.
        if (name != "page_view")
        {
            var pageLocation = navigationTracker.GetCurrentPageLocation();
            // When the tracker returns null, the event is forwarded without a page_location. This
            // happens with no open page or when called off the dispatcher thread.
            if (pageLocation != null)
            {
                // A caller's dictionary is changed in place, and an existing page_location entry
                // in it is overwritten.
                parameters ??= [];
                parameters["page_location"] = pageLocation;
            }
        }

        analyticsClient.TrackEvent(name, parameters);
    }

    public void PushPageView(string location, string? title = null)
    {
        navigationTracker.PushPageView(location, title);
    }

    public void PopPageView()
    {
        navigationTracker.PopPageView();
    }

    public void SetPageViewTab(string location, string tab, string? title = null)
    {
        navigationTracker.SetPageViewTab(location, tab, title);
    }
}
