using System;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.UetAnalytics
{
    /// <summary>
    /// Builds the store edition's conversion tracker. The advertising network's tracking service is
    /// an outside service that the suite does not rebuild: the tracker reports no conversions.
    /// </summary>
    public static class UetTrackerFactory
    {
        public static IUetTracker Create(
            Func<string> getAppFamilyName,
            UetProductConfiguration productConfiguration,
            UetProductConfiguration testProductConfiguration,
            string uetTagId,
            ILogger logger) => new NullUetTracker();
    }
}
