/*
 * Adapts the shared IAnalytics service to the organizer's IOrganizerAnalytics interface, passing
 * each timing key straight through to it and adding nothing of its own.
 */
using MiraLor.Utils.Analytics;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.App.Analytics
{
    public class OrganizerAnalytics : IOrganizerAnalytics
    {
        private readonly IAnalytics commonDotNetAnalytics;

        public OrganizerAnalytics(IAnalytics commonDotNetAnalytics)
        {
            this.commonDotNetAnalytics = commonDotNetAnalytics;
        }

        public void TrackTimeSinceProcessStart(string key)
        {
            commonDotNetAnalytics.TrackTimeSinceProcessStart(key);
        }
    }
}
