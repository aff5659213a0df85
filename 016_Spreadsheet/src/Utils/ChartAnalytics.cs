/*
 * Reports chart operations to the analytics service as "ChartOperation" events; the tracker is
 * fetched from the service locator on the first report and that same instance is reused for later
 * ones.
 */
using System.Collections.Generic;
using MiraLor.Utils.Analytics;
using ExcelLibInterop;

namespace Spreadsheet.Utils
{
    internal static class ChartAnalytics
    {
        private static readonly System.Lazy<IAnalyticsTracker> analyticsTracker =
        new System.Lazy<IAnalyticsTracker>(() => CommonServiceLocator.ServiceLocator.Current.GetInstance<IAnalyticsTracker>());

        internal static void LogAction(string action, DocumentLibrary.InsertType chartType)
        {
            var data = new Dictionary<string, object>
            {
                { action, chartType.ToString() },
            };

            analyticsTracker.Value.TrackEvent("ChartOperation", data);
        }
    }
}
