/*
 * Tracks analytics events by name, with or without a parameter dictionary.
 */
using System.Collections.Generic;

namespace MiraLor.Utils.Analytics;

public interface IAnalyticsTracker
{
    void TrackEvent(string name);
    void TrackEvent(string name, Dictionary<string, object> parameters);
}
