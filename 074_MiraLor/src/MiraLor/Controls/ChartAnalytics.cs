/*
 * Sends one "ChartOperation" analytics event whose single entry maps the action name to the chart
 * type's name, with the tracker resolved from the service locator on each call.
 */
using System.Collections.Generic;
using CommonServiceLocator;
using DocumentLibrary;
using MiraLor.Utils.Analytics;

namespace MiraLor.Controls;

public static class ChartAnalytics
{
    public static void LogAction(string action, InsertType chartType)
    {
        var events = new Dictionary<string, object>
        {
            { action, chartType.ToString() }
        };

        ServiceLocator.Current.GetInstance<IAnalyticsTracker>().TrackEvent("ChartOperation", events);
    }
}
