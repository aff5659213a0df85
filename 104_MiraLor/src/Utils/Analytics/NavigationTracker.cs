/*
 * Keeps a stack of open pages and turns navigation into page_view events sent through
 * AnalyticsClient. Each event carries the referrer page. PushPageView adds a page, PopPageView
 * removes one and re-reports the page below it, and SetPageViewTab replaces the top entry with a
 * tab location. A tab chosen for a page that is not on top is stored in openPagesSelectedTabs and
 * applied when a pop brings that page back to the top.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace MiraLor.Utils.Analytics;

public class NavigationTracker
{
    readonly AnalyticsClient analyticsClient;
    readonly Lazy<Stack<Dictionary<string, string>>> openPages = new Lazy<Stack<Dictionary<string, string>>>();
    readonly Lazy<Dictionary<string, string>> openPagesSelectedTabs = new Lazy<Dictionary<string, string>>();

    public NavigationTracker(AnalyticsClient analyticsClient)
    {
        this.analyticsClient = analyticsClient;
    }

    /// <summary>
    /// This is false when there is no current Application, because the comparison with a null
    /// thread id never holds.
    /// </summary>
    bool CurrentThreadOK => Environment.CurrentManagedThreadId == Application.Current?.Dispatcher.Thread.ManagedThreadId;

    internal string? GetCurrentPageLocation()
    {
        // Off the dispatcher thread, the stack is not read and null is returned.
        if (CurrentThreadOK && openPages.Value.Count > 0)
        {
            return openPages.Value.Peek()["page_location"];
        }
        return null;
    }

    public void PushPageView(string location, string? title = null)
    {
        ArgumentException.ThrowIfNullOrEmpty(location);

        location = AnalyticsPageLocation.Create(location);

        var parameters = new Dictionary<string, object>
        {
            { "page_location", location }
        };
        if (title != null)
        {
            parameters["page_title"] = title;
        }
        if (openPages.Value.Count > 0)
        {
            var currentOpenPageParameters = openPages.Value.Peek();
            // Pushing the location already on top does nothing: no event is sent and no entry is
            // added, so one later pop removes the existing entry.
            if (currentOpenPageParameters["page_location"] == location)
            {
                return;
            }
            parameters["page_referrer"] = currentOpenPageParameters["page_location"];
        }
        analyticsClient.TrackEvent("page_view", parameters);

        var pageParameters = new Dictionary<string, string>
        {
            { "page_location", location }
        };
        if (title != null)
        {
            pageParameters["page_title"] = title;
        }
        openPages.Value.Push(pageParameters);
    }

    public void PopPageView()
    {
        if (openPages.Value.Count > 0)
        {
            // A pop on an empty stack does nothing, and popping the last page sends no event.
            var itemToBePoped = openPages.Value.Pop();
            if (openPages.Value.Count > 0)
            {
                var itemOnTopOfStack = openPages.Value.Peek();
                var parameters = new Dictionary<string, object>
                {
                    { "page_referrer", itemToBePoped["page_location"] },
                };
                foreach (var itemKey in itemOnTopOfStack.Keys)
                {
                    if (itemKey == "page_location")
                    {
                        var locationUriWithoutTab = GetLocationUriWithoutTab(itemOnTopOfStack[itemKey]);
                        if (openPagesSelectedTabs.Value.ContainsKey(locationUriWithoutTab))
                        {
                            itemOnTopOfStack[itemKey] = locationUriWithoutTab + "/" + openPagesSelectedTabs.Value[locationUriWithoutTab];
                            openPagesSelectedTabs.Value.Remove(locationUriWithoutTab);
                        }
                    }
                    parameters[itemKey] = itemOnTopOfStack[itemKey];
                }
                analyticsClient.TrackEvent("page_view", parameters);
            }
        }
    }

    public void SetPageViewTab(string location, string tab, string? title = null)
    {
        var locationWithTab = AnalyticsPageLocation.Create(location + "/" + tab);
        var parameters = new Dictionary<string, object>
        {
            { "page_location", locationWithTab }
        };
        if (title != null)
        {
            parameters["page_title"] = title;
        }

        if (openPages.Value.Count > 0)
        {
            var itemOnTopOfStack = openPages.Value.Peek();
            // If the top entry already shows this tab, nothing is sent or changed.
            if (locationWithTab == itemOnTopOfStack["page_location"])
            {
                return;
            }
            var locationWithoutTab = AnalyticsPageLocation.Create(location);
            // The tab belongs to a page that is not on top, so it is only remembered for
            // PopPageView, and no event is sent.
            if (locationWithoutTab != GetLocationUriWithoutTab(itemOnTopOfStack["page_location"]))
            {
                openPagesSelectedTabs.Value[locationWithoutTab] = tab;
                return;
            }
            // The tab entry replaces the page entry instead of stacking on top of it, so one pop
            // leaves the page entirely. With an empty stack, the tab entry is pushed without a
            // referrer.
            openPages.Value.Pop();
            parameters["page_referrer"] = itemOnTopOfStack["page_location"];
        }

        var pageParameters = new Dictionary<string, string>
        {
            { "page_location", locationWithTab }
        };
        if (title != null)
        {
            pageParameters["page_title"] = title;
        }
        openPages.Value.Push(pageParameters);
        analyticsClient.TrackEvent("page_view", parameters);
    }

    static string GetLocationUriWithoutTab(string locationUri)
    {
        var indexOfFirstSlash = locationUri.IndexOf('/', "https://app/".Length);
        if (indexOfFirstSlash < 0)
        {
            return locationUri;
        }
        return locationUri[..indexOfFirstSlash];
    }
}
