/*
 * Forwards analytics events to an IAnalyticsTracker that is looked up from the service locator
 * once, on the first LogEvent rather than at construction.
 */
using CommonServiceLocator;
using ExcelLibInterop;
using MiraLor.Utils.Analytics;
using System;
using System.Collections.Generic;

namespace Spreadsheet.Utils
{
    public class ExcelLibAnalytics : ExcelLibInterop.IAnalytics
    {
        private readonly Lazy<IAnalyticsTracker> analyticsTracker = new Lazy<IAnalyticsTracker>(() =>
            ServiceLocator.Current.GetInstance<IAnalyticsTracker>());

        public override void LogEvent(string eventName, Dictionary<string, object> data)
        {
            analyticsTracker.Value.TrackEvent(eventName, data);
        }
    }
}
