using System;
using System.Collections.Generic;
using MiraLor.Utils.Analytics;
using Xunit;

namespace OfficeSuite.Tests.AutoUpdate
{
    // The suite's analytics hand their events to the tracker that the common registrations give it (the
    // navigation-aware AnalyticsClient, which WPF-less Mono cannot run: its page stack asks the WPF dispatcher).
    public class AnalyticsEventsTests
    {
        private sealed class Tracker : IAnalyticsTracker
        {
            public readonly List<(string Name, Dictionary<string, object> Parameters)> Events = new List<(string, Dictionary<string, object>)>();
            public void TrackEvent(string name) => TrackEvent(name, null);
            public void TrackEvent(string name, Dictionary<string, object> parameters) => Events.Add((name, parameters));
        }

        [Fact]
        public void AFoundUpdateIsTrackedWithItsVersion_AndAPurchaseWithItsKind()
        {
            var tracker = new Tracker();
            var analytics = new MSGA4AnalyticsImpl(tracker, null, false);

            analytics.TrackUpdateFound(true, false, "999.2.0.0", null);
            var flow = new GA4UserFlowData("banderol", TriggeredBySource.not_set);
            flow.TryAddScreenName("plans");
            analytics.TrackPurchaseSuccess("flow", null, "personal", "inapp.yearly", "yearly", null, flow, GA4OfferTypes.Trail, true, true);

            Assert.Equal(new[] { SystemEvents.update_found, PurchaseEvents.purchase_success, PurchaseEvents.start_trial_client },
                tracker.Events.ConvertAll(e => e.Name));
            var updateFound = tracker.Events[0].Parameters;
            Assert.Equal("999.2.0.0", updateFound["found_version"]);
            Assert.Equal("yes", updateFound["auto_update_enabled"]);
            Assert.Equal("no", updateFound["patch_found"]);
            var purchase = tracker.Events[1].Parameters;
            Assert.Equal("inapp.yearly", purchase["in_app"]);
            Assert.Equal("plans", purchase["screen_name"]);
            Assert.Equal(flow.TrackingId.ToString(), purchase["tracking_id"]);
            Assert.Equal("inapp.yearly", tracker.Events[2].Parameters["in_app"]);
        }
    }
}
